/*
 * Describes a branch location with its township, state, branch name and phone, and coordinates;
 * Llist groups such locations under a name.
 */
using System;

namespace SellaLor.Models
{
    public class Location
    {
        public long loctionid { get; set; }
        public long zalmenix_id { get; set; }
        public long areaid { get; set; }
        public long townshipid { get; set; }
        public string township_name { get; set; }
        public long stateid { get; set; }
        public string state_name { get; set; }
        public string zalmenix_name { get; set; }
        public string branch_phone { get; set; }
        public string branch_name { get; set; }
        public string location_name { get; set; }
        /// <summary>
        /// Coordinates are strings, so they must be parsed before any numeric use.
        /// </summary>
        public string latitude { get; set; }
        public string longitude { get; set; }
        public Boolean isactive { get; set; }
    }
   
    public class Llist
    {
        public string name { get; set; }
        /// <summary>
        /// ObservableCollection raises change events on add and remove, so a bound list follows
        /// changes to a group's locations.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Location> Location { get; set; }
    }
}
