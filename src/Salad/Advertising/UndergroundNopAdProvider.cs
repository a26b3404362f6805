/*
 * A provider that shows no ad: it immediately finishes every load and show task by calling
 * Finish(true).
 */
namespace Salad.Advertising{
	public class UndergroundNopAdProvider : AdProvider{
		public UndergroundNopAdProvider() : base(BackendVideoAdProvidersList.AndroidAmazonUnderground.Nop){
		}

		public override void LoadAd(SaladTask loadVideoTask){
			loadVideoTask.Finish(true);
		}

		public override void ShowAd(ShowAdTask playVideoTask){
			playVideoTask.Finish(true);
		}
	}
}
