using Android.App;

[assembly: Xamarin.Forms.Dependency(typeof(TorteTra.Droid.DependencyService.IProgressDialog_droid))]
namespace TorteTra.Droid.DependencyService
{
    /// <summary>
    /// A spinner dialog with the message that the back key cannot close; the ProgressDialog itself
    /// is the object handed back for dismissProgressDialog.
    /// </summary>
    class IProgressDialog_droid : IProgressDialog
    {
        public object showProgressDialog(string message)
        {
            ProgressDialog progressDialog = new ProgressDialog(Xamarin.Forms.Forms.Context);
            progressDialog.SetMessage(message);
            progressDialog.SetCancelable(false);
            progressDialog.Show();
            return progressDialog;
        }

        public void dismissProgressDialog(object progressDialog)
        {
            ProgressDialog dialog = progressDialog as ProgressDialog;
            if (dialog != null)
            {
                dialog.Dismiss();
            }
        }
    }
}
