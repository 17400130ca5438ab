/*
 * Holds one family member's details, keeping codes beside their display text: FamilyMemberGender
 * with FamilyMemberGenderName, FamilyMemberEconomicRelation with FamilyMemberEconomicRelationName,
 * and the NRC in two string forms. Nothing here keeps each pair in step.
 */
using System;

namespace SellaLor.Models
{
    public class FamilyMemberModel
    {
        public int FamilyMemberID { get; set; }
        public string FamilyMemberName { get; set; }
        public Boolean FamilyMemberGender { get; set; }
        public string FamilyMemberGenderName { get; set; }
        public string FamilyMemberDOB { get; set; }
        public string FamilyMemberRelationship { get; set; }
        public string FamilyMemberNRC { get; set; }
        public string FamilyMemberNRCUni { get; set; }
        public int FamilyMemberEconomicRelation { get; set; }
        public string FamilyMemberEconomicRelationName { get; set; }
        public string FamilyMemberOccupation { get; set; }
        public string FamilyMemberPhone { get; set; }
        public string FamilyMemberType { get; set; }
        public string BackgroundColor { get; set; }
    }
}
