// The game's VIP-aware screen base: a BaseView that can switch between its normal and VIP look.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A view whose VIP art sits beside its normal art: a field named X_Vip holds the VIP version of
/// the object in field X (TopPanel's leftButtonImage and leftButtonImage_Vip, for one).
/// </summary>
public class EldalixBase : BaseView
{
	/// <summary>
	/// Shows the _Vip objects and hides their normal counterparts when isVIP is true, and the
	/// other way round when it is false. alert asks for the switch to be played as an animation;
	/// the objects are switched at once either way.
	/// </summary>
	public void ConvertToVIP(bool isVIP, bool alert)
	{
		Dictionary<string, FieldInfo> fields = new Dictionary<string, FieldInfo>();
		for (Type t = GetType(); t != typeof(BaseView); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!fields.ContainsKey(f.Name))
					fields.Add(f.Name, f);
			}
		}

		foreach (FieldInfo f in fields.Values)
		{
			if (!f.Name.EndsWith("_Vip", StringComparison.OrdinalIgnoreCase))
				continue;
			SetShown(f, isVIP);
			FieldInfo normal;
			if (fields.TryGetValue(f.Name.Substring(0, f.Name.Length - 4), out normal))
				SetShown(normal, !isVIP);
		}
	}

	void SetShown(FieldInfo field, bool shown)
	{
		object value = field.GetValue(this);
		Component component = value as Component;
		GameObject target = component != null ? component.gameObject : value as GameObject;
		if (target != null)
			target.SetActive(shown);
	}
}
