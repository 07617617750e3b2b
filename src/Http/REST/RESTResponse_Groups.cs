/*
 * Adds the group array to the base response fields.
 */
namespace LoadBankUI.Http.REST
{
    public class RESTResponse_Groups : RESTResponse
    {
        public GroupObject[] Groups;
    }
}
