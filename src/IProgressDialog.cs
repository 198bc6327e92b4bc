using System;
namespace TorteTra
{
    public interface IProgressDialog
    {
        /// <returns>
        /// Created progress dialog object. Returned object must be passed to
        /// dismissProgressDialog.
        /// </returns>
        object showProgressDialog(String message);

        /// <summary>
        /// Takes the object returned by showProgressDialog.
        /// </summary>
        void dismissProgressDialog(object progressDialog);
    }
}
