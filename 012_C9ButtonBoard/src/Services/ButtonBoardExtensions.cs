using DrariRia.Dto;

namespace C9ButtonBoard.Services {
    public static class ButtonBoardExtensions {
        /// <summary>
        /// Picks which configuration field labels the button, by category. Any category not listed
        /// throws NotImplementedException.
        /// </summary>
        public static string ToButtonLabel(this ButtonConfiguration config) {
            switch (config.ButtonType.CategoryType) {
                case CategoryType.SpeedDial:
                case CategoryType.Pbx:
                case CategoryType.BridgeWatch:
                case CategoryType.MeetMe:
                case CategoryType.Broadcast: return config.ConnectionId;
                
                case CategoryType.Mute: 
                case CategoryType.Intercom: return config.ButtonLabel;
                
                case CategoryType.RingDown: return config.GroupRef;
                
                case CategoryType.BoxOn:
                // The contact id takes priority. Otherwise the extension id is used, and this is
                // null when there is no extension.
                case CategoryType.CallWell: return config.ContactId != null ? config.ContactId.ToString() : config.Extension?.Id;
                
                default: throw new System.NotImplementedException();
            };
        }
    }
}
