/*
 * Password tag whose accept input is up to 80 bytes of UTF-8 text entered at a prompt.
 */
namespace FlasherBL.VCP
{
    public class CVcpPassword : CVcpTag
    {
        public CVcpPassword(byte tag, string tagName, CByteArray value, bool doAccept) : base(tag, tagName, value, doAccept)
        {
            AcceptTagCmdInfo = new CAcceptTagCmdInfo(0, 80, "Enter VCP password", CAcceptTagCmdInfo.EEncoding.UTF8);
        }
    }
}
