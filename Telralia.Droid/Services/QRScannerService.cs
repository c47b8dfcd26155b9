using Telralia.Core.Services;

namespace Telralia.Droid.Services
{
	/// <summary>
	/// The pages' QR scanner; scanner links are only kept from navigating for now.
	/// </summary>
	public class QRScannerService : IQRScannerService
	{
	}
}
