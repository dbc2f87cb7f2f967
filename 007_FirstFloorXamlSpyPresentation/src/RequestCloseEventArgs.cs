/*
 * Carries a nullable dialog result with a close request; the value is fixed in the constructor and
 * can only be read afterwards.
 */
using System;

namespace FirstFloor.XamlSpy.Presentation {
    public class RequestCloseEventArgs : EventArgs {

        public RequestCloseEventArgs(bool? dialogResult) {
            SetDialogResult(dialogResult);
        }

        private bool? _DialogResult;
        public bool? DialogResult {
            get { return _DialogResult; }
        }
        private void SetDialogResult(bool? d) {
            _DialogResult = d;
        }

    }

}
