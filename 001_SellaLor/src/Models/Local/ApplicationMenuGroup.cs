/*
 * A menu group is itself an observable list of ApplicationMenu entries with its own id, parent id
 * and name. The constructor sets only these header values and starts the list empty.
 */
using System.Collections.ObjectModel;


namespace SellaLor.Models.Local
{
    public class ApplicationMenuGroup : ObservableCollection<ApplicationMenu>
    {
        public int GroupMenuID { get; set; }
        public int GroupParentID { get; set; }
        public string GroupMenuName { get; set; }

        public ApplicationMenuGroup(int id, int parentid, string menuname) : base() {
            this.GroupMenuID = id;
            this.GroupParentID = parentid;
            this.GroupMenuName = menuname;
        }
    }
}
