/*
 * Groups five string fields: regid, appversion, email, deviceid and devicetype, all null until
 * set.
 */
namespace TorteTra.Droid.model
{
    class TokenDetail
    {
        public string regid { get; set; }
        public string appversion { get; set; }
        public string email { get; set; }
        public string deviceid { get; set; }
        public string devicetype { get; set; }

        public TokenDetail()
        {
        }
    }
}
