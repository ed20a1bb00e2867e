/*
 * Builds a list of gem entries from a JSON array, then lets callers clear each entry's active flag
 * or fetch an entry by its slot number.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace com.quaretra.project.app.view.ingame
{
    public class IngameLoadingGemData
    {
	#region [   properties	]


	public Item[]	Items;



	public static IngameLoadingGemData	Instance;


	
	#endregion
	#region [   methods		]



    	public static IngameLoadingGemData	Parse( string jsonString )
    {
		IngameLoadingGemData data = new IngameLoadingGemData();
		// Parse leaves Instance unchanged.
		data.Items = JsonConvert.DeserializeObject<Item[]>(jsonString );
		return data;
	}



    	public void	Clear()
    {
		// Items stays null when the JSON text is "null", so both methods check it first.
		if (Items == null)
		return;

		for( int i = 0 ; i < Items.Length ; ++ i) {
			Items[i].isActive = false;
		}
	}

    	public Item Find(int slot)
    {
		if (Items == null)
		return null;

		for( int i = 0 ; i < Items.Length ; ++ i) {

			// If slots repeat, the first match in array order wins; no match returns null.
			if( Items[i].slot == slot ) {

				return Items[i];
			}
		}

		return null;
	}


	#endregion
	#region [   utils		]


    public class Item
    {
        public short	code;
        public int		slot;
		public string	icon;
		public int		iconEffectType;
		public string[]	resource;
		public int[]	animation;

        public bool		isActive;
    }


	#endregion
    }
}
