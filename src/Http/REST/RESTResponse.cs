/*
 * Every response carries server info, a version defaulting to "1", and an error message.
 */
namespace LoadBankUI.Http.REST
{
    public class RESTResponse
    {
        public ServerInfo serverInfo;
        public string RESTVersion = "1";
        public string ErrorMessage = "";
    }

    public class RESTResponse_ESTOP : RESTResponse
    {
    }
}
