/*
 * Relies on BaseView's lifecycle, then calls createTeam once during Start.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ContestView:BaseView
{

	protected override void Awake()
	{
		base.Awake ();
	}

	protected override void Start()
	{
		base.Start ();
		createTeam ();
	}




	public void createTeam()
	{

	}







}
