/*
 * Forwards to the platform IProgressDialog; the object returned by showProgressDialog is opaque
 * and must be passed back to dismissProgressDialog to close that dialog.
 */
using Xamarin.Forms;

namespace TorteTra
{
    public static class ProgressDialogHelper
    {
        public static object showProgressDialog(string message)
        {
            return DependencyService.Get<IProgressDialog>().showProgressDialog(message);

        }

        public static void dismissProgressDialog(object progressDialog)
        {
            DependencyService.Get<IProgressDialog>().dismissProgressDialog(progressDialog);
        }
    }
}
