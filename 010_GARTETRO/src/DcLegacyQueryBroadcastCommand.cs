/*
 * Produces the fixed broadcast query text "00,????" and hands it to the DcLegacyMessage base
 * constructor.
 */
namespace GARTETRO
{
    public class DcLegacyQueryBroadcastCommand : DcLegacyMessage
    {
        private const string Code = "00";


        public DcLegacyQueryBroadcastCommand()
            : base(GetText())
        {
        }


        private static string GetText()
        {
            return string.Format("{0},????", Code);
        }
    }
}
