/*
 * Message text split around its bold part; a default instance holds three null strings.
 */
namespace C9UIAutomation.PageObjects
{
    public struct DeleteCdtMessage
    {
        public string BeforeBoldMessage;
        public string BoldMessage;
        public string AfterBoldMessage;
    }
}
