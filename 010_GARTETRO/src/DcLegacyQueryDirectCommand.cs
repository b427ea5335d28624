/*
 * Produces the fixed direct query text "02,????" and hands it to the DcLegacyMessage base
 * constructor.
 */
namespace GARTETRO
{
    public class DcLegacyQueryDirectCommand : DcLegacyMessage
    {
        private const string Code = "02";


        public DcLegacyQueryDirectCommand()
            : base(GetText())
        {
        }


        private static string GetText()
        {
            return string.Format("{0},????", Code);
        }
    }
}
