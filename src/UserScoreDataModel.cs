/*
 * Pairs a card-less score with the user's source; serialized to JSON as the attributes payload of
 * score updates.
 */
using System;

[Serializable]
public class UserScoreDataModel{
	public ScoreWithoutCard score;
	public string source;
}
