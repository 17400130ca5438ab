/*
 * Holds one process-wide collection of menu groups, created empty by the static constructor.
 * Callers can change its contents but cannot replace the collection.
 */
using System.Collections.ObjectModel;

namespace SellaLor.Models.Local
{
    public class ApplicationMenuInfoData {
        public static ObservableCollection<ApplicationMenuGroup> ApplicationMenuList { get; private set; }

        static ApplicationMenuInfoData() {
            ApplicationMenuList = new ObservableCollection<ApplicationMenuGroup>();
        }
    }
}
