/*
 * Picks the text that identifies a configured button according to its category. It returns the
 * connection id for line-style categories, the label for Goto, and the group reference for
 * Function and Group. Any category not listed throws NotImplementedException.
 */
using DrariRia.Dto;

namespace C9ButtonBoard.Services {
    public static class ButtonBoardExtensions {
        public static string ToButtonLabel(this ButtonConfiguration config) {
            switch (config.ButtonType.CategoryType) {
                case CategoryType.Shoutdown:
                case CategoryType.Ringdown:
                case CategoryType.Dialtone:
                case CategoryType.Intercom:
                case CategoryType.Largehoot: return config.ConnectionId;
                
                case CategoryType.Goto: return config.ButtonLabel;
                
                case CategoryType.Function: 
                case CategoryType.Group: return config.GroupRef;
                
                case CategoryType.Cdt:
                // Prefers ContactId. If that is null it falls back to the extension's Id, and it
                // returns null when both are missing.
                case CategoryType.C2C: return config.ContactId != null ? config.ContactId.ToString() : config.Extension?.Id;
                
                default: throw new System.NotImplementedException();
            };
        }
    }
}
