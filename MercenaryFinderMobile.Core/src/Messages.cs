/*
 * Payload-free messenger signals; receivers re-read SettingsService themselves, so publishers must
 * save the new setting before publishing.
 */
using MvvmCross.Plugin.Messenger;

namespace MercenaryFinderMobile.Core
{
    public class UpdateFrequencyMessage : MvxMessage
    {
        public UpdateFrequencyMessage(object sender) : base(sender)
        {
        }
    }

    public class UpdateResolutionMessage : MvxMessage
    {
        public UpdateResolutionMessage(object sender) : base(sender)
        {
        }
    }

    /// <summary>
    /// MainViewModel refreshes its token text on this signal.
    /// </summary>
    public class UpdateTokensMessage : MvxMessage
    {
        public UpdateTokensMessage(object sender) : base(sender)
        {
        }
    }
}
