/*
 * Profile for non-player characters: localized name, fixed image, ignored name and image setters,
 * and a settable faction.
 */
namespace drataVio.models.profiles
{
    public class NpcProfile : INpcProfile
    {
        public void Accept(IProfileView view) { view.Visit(this); }
        public string name { get { return Models.i18n.Get("npc"); } set { } }
        public string image { get { return "1.1.1"; } set { } }
        public string faction { get; set; }
    }
}
