/*
 * Carries a status and a message string, both null until set.
 */
namespace TorteTra.Droid.model
{
    public class FcmRegisterResponse
    {
        public string status { get; set; }
        public string message { get; set; }

        public FcmRegisterResponse()
        {
        }
    }
}
