using Newtonsoft.Json.Linq;
using com.quaretra.project.client.model.type;

namespace com.quaretra.project.client.model.account
{
    /// <summary>
    /// One reward given to the player: what item, how many, under which tag; context holds the
    /// cards of a card pack.
    /// </summary>
    public class RecentProvide
    {
        public string tag { get; set; }
        public ItemCategory item { get; set; }
        public int quantity { get; set; }
        public JArray context { get; set; }
    }
}
