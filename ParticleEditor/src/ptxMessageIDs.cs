/*
 * Communication ids numbered from 0, with kInvalid as -1 and kNum_IDs equal to the count, 3.
 */
namespace ParticleEditor
{
    public class ptxMessageIDs
    {
        public enum eCommunicationID
        {
            kInvalid = -1,

            kEffect_Profile = 0,
            kEffect_Evolution,
            kEffect_BlahBlah,

            kNum_IDs,
        };

        public ptxMessageIDs()
        {
        }
    }
}
