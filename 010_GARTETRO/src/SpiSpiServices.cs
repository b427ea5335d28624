/*
 * Shared base for the two HTTP-parameter service classes; it adds nothing to SpiServices.
 */
using Obnenex;
using Http = Obnenex.Http;

namespace GARTETRO
{
	public class SpiSpiServices : SpiServices
	{
		public SpiSpiServices(SpiDriver driver) : base(driver)
		{
		}
	}
}
