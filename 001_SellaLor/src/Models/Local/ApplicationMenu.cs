/*
 * Describes one menu entry: its id, a parent id pointing at another entry, display text,
 * controller name, icon, a flag, a permission string and optional badge counts. Every value is set
 * through the single constructor, and the property setters stay public.
 */
namespace SellaLor.Models.Local
{
    public class ApplicationMenu
    {
        public int MenuID { get; set; }
        public int ParentID { get; set; }
        public string MenuName { get; set; }
        public string ControllerName { get; set; }
        public string Icon { get; set; }
        public bool MenuType { get; set; }
        public string Permission { get; set; }
        public bool ShowBadge { get; set; }
        public int BadgeCountRed { get; set; }
        public int BadgeCountGreen { get; set; }
        public int BadgeCountBlue { get; set; }

        /// <summary>
        /// The badge arguments are optional. A call with only the first seven arguments gives
        /// ShowBadge false and all three counts zero. Counts are stored as given, with no check
        /// that they are non-negative or that ShowBadge is on.
        /// </summary>
        public ApplicationMenu(int menu_id
                               , int parent_id
                               , string menu_name
                               , string controller_name
                               , string icon
                               , bool menu_type
                               , string permission
                               , bool show_badge = false
                               , int badge_count_red = 0
                               , int badge_count_green = 0
                               , int badge_count_blue = 0) {
            this.MenuID = menu_id;
            this.ParentID = parent_id;
            this.MenuName = menu_name;
            this.ControllerName = controller_name;
            this.Icon = icon;
            this.MenuType = menu_type;
            this.Permission = permission;
            this.ShowBadge = show_badge;
            this.BadgeCountRed = badge_count_red;
            this.BadgeCountGreen = badge_count_green;
            this.BadgeCountBlue = badge_count_blue;
        }
    }
}
