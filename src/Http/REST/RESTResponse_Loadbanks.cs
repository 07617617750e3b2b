/*
 * Adds the load bank array to the base response fields.
 */
namespace LoadBankUI.Http.REST
{
    public class RESTResponse_Loadbanks : RESTResponse
    {
        public LoadbankObject[] Loadbanks;
    }
}
