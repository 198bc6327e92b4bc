using System;
namespace TorteTra
{
    public interface IProgressDialog
    {
        /**
         *
         * @return Created progress dialog object. Returned object must be passed in
         * {@linktourl <p/>dismissProgressDialog method}
         */
        object showProgressDialog(String message);

        /// <summary>
        /// Takes the object returned by showProgressDialog.
        /// </summary>
        void dismissProgressDialog(object progressDialog);
    }
}
