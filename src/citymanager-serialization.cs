using UnityEngine;
using System.Runtime.Serialization;
using System.Linq;

public partial class city : ISaveLoad
{

	/// <summary>
	/// Does not create a city. It finds the existing city whose name matches and overwrites its
	/// state. If no city has that name, nothing is restored and the load goes on.
	/// </summary>
	public object Load(SerializationInfo info)
	{
		string cityname = (string) info.GetValue("name", typeof(System.String));
		city mycity = new System.Collections.Generic.List<city>(((Menuswitcher)Shell.Instance.Game.View.GetMenuSwitcher()).citymanag.allcities).FirstOrDefault(mcity => cityname == mcity.name);
		if (mycity == null)
			return null;
		mycity.population = (int) info.GetValue("population", typeof(System.Int32));
		mycity.destroyed =(bool) info.GetValue("destroyed", typeof(bool));
		if (mycity.destroyed)
		{
			// Restores the destroyed icon. A saved non-destroyed state does not reset the sprite.
			mycity.citysprite.spriteId = mycity.citysprite.GetSpriteIdByName( "2a_city-icon-destroyed");
		}

		return mycity;
	}

	public void Save(SerializationInfo info)
	{
		info.AddValue("destroyed", destroyed);
		info.AddValue("population", population);
		info.AddValue("name", this.name);
	}
}
