/*
 * Holds an older flat layout of eight numbered groups as plain string properties, not collections.
 * Each group has a name, ten slots and a checked-items string, all addressed only by their literal
 * property names.
 */
namespace DrameNix.Common.Components.UserPreferences
{
    public class GbtnOld
    {
        #region Public Properties
        /// <summary>
        /// Name1 through Name8 share their numbers with Grp1 through Grp8 and Group1CheckedItems
        /// through Group8CheckedItems. Code that converts this shape must pick each one by name,
        /// since nothing here indexes them.
        /// </summary>
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public string Name3 { get; set; }
        public string Name4 { get; set; }
        public string Name5 { get; set; }
        public string Name6 { get; set; }
        public string Name7 { get; set; }
        public string Name8 { get; set; }
        /// <summary>
        /// Each GrpN_M property is one slot, with N from 1 to 8 and M from 1 to 10, giving 80
        /// slots. Like every property here, each starts null.
        /// </summary>
        public string Grp1_1 { get; set; }
        public string Grp1_2 { get; set; }
        public string Grp1_3 { get; set; }
        public string Grp1_4 { get; set; }
        public string Grp1_5 { get; set; }
        public string Grp1_6 { get; set; }
        public string Grp1_7 { get; set; }
        public string Grp1_8 { get; set; }
        public string Grp1_9 { get; set; }
        public string Grp1_10 { get; set; }
        public string Grp2_1 { get; set; }
        public string Grp2_2 { get; set; }
        public string Grp2_3 { get; set; }
        public string Grp2_4 { get; set; }
        public string Grp2_5 { get; set; }
        public string Grp2_6 { get; set; }
        public string Grp2_7 { get; set; }
        public string Grp2_8 { get; set; }
        public string Grp2_9 { get; set; }
        public string Grp2_10 { get; set; }
        public string Grp3_1 { get; set; }
        public string Grp3_2 { get; set; }
        public string Grp3_3 { get; set; }
        public string Grp3_4 { get; set; }
        public string Grp3_5 { get; set; }
        public string Grp3_6 { get; set; }
        public string Grp3_7 { get; set; }
        public string Grp3_8 { get; set; }
        public string Grp3_9 { get; set; }
        public string Grp3_10 { get; set; }
        public string Grp4_1 { get; set; }
        public string Grp4_2 { get; set; }
        public string Grp4_3 { get; set; }
        public string Grp4_4 { get; set; }
        public string Grp4_5 { get; set; }
        public string Grp4_6 { get; set; }
        public string Grp4_7 { get; set; }
        public string Grp4_8 { get; set; }
        public string Grp4_9 { get; set; }
        public string Grp4_10 { get; set; }
        public string Grp5_1 { get; set; }
        public string Grp5_2 { get; set; }
        public string Grp5_3 { get; set; }
        public string Grp5_4 { get; set; }
        public string Grp5_5 { get; set; }
        public string Grp5_6 { get; set; }
        public string Grp5_7 { get; set; }
        public string Grp5_8 { get; set; }
        public string Grp5_9 { get; set; }
        public string Grp5_10 { get; set; }
        public string Grp6_1 { get; set; }
        public string Grp6_2 { get; set; }
        public string Grp6_3 { get; set; }
        public string Grp6_4 { get; set; }
        public string Grp6_5 { get; set; }
        public string Grp6_6 { get; set; }
        public string Grp6_7 { get; set; }
        public string Grp6_8 { get; set; }
        public string Grp6_9 { get; set; }
        public string Grp6_10 { get; set; }
        public string Grp7_1 { get; set; }
        public string Grp7_2 { get; set; }
        public string Grp7_3 { get; set; }
        public string Grp7_4 { get; set; }
        public string Grp7_5 { get; set; }
        public string Grp7_6 { get; set; }
        public string Grp7_7 { get; set; }
        public string Grp7_8 { get; set; }
        public string Grp7_9 { get; set; }
        public string Grp7_10 { get; set; }
        /// <summary>
        /// Grp8 is the last group. There is no Name9 or Grp9, so this shape holds at most eight
        /// groups of ten slots.
        /// </summary>
        public string Grp8_1 { get; set; }
        public string Grp8_2 { get; set; }
        public string Grp8_3 { get; set; }
        public string Grp8_4 { get; set; }
        public string Grp8_5 { get; set; }
        public string Grp8_6 { get; set; }
        public string Grp8_7 { get; set; }
        public string Grp8_8 { get; set; }
        public string Grp8_9 { get; set; }
        public string Grp8_10 { get; set; }
        /// <summary>
        /// GroupNCheckedItems is one string per group, with N from 1 to 8. This class does no
        /// parsing, so the text is stored exactly as assigned.
        /// </summary>
        public string Group1CheckedItems { get; set; }
        public string Group2CheckedItems { get; set; }
        public string Group3CheckedItems { get; set; }
        public string Group4CheckedItems { get; set; }
        public string Group5CheckedItems { get; set; }
        public string Group6CheckedItems { get; set; }
        public string Group7CheckedItems { get; set; }
        public string Group8CheckedItems { get; set; } 
        #endregion
    }
}
