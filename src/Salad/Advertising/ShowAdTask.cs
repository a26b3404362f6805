/*
 * Adds a second callback that Close runs with the recorded Result; Close does nothing if none was
 * given.
 */
namespace Salad.Advertising {
	using System;
	public class ShowAdTask : SaladTask {
		private Action<bool> _onClose;
		public ShowAdTask(Action<bool> onFinish, Action<bool> onClose) : base(onFinish) {
			_onClose = onClose;
		}
		public void Close() {
			if(_onClose == null)
				return;
			_onClose(this.Result);
		}
	}
}
