/*
 * Request bodies carry credentials; the ESTOP request adds no fields.
 */
namespace LoadBankUI.Http.REST
{
    public class RESTRequest
    {
        public string Username = "";
        public string Password = "";
    }

    public class RESTRequest_ESTOP : RESTRequest
    {

    }
}
