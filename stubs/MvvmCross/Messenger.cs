/*
 * Stand-in for the MvvmCross messenger plugin: a hub that delivers each published message to the
 * subscribers of its type until they unsubscribe.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }

    public sealed class MvxSubscriptionToken
    {
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        readonly Dictionary<MvxSubscriptionToken, (Type Type, Action<MvxMessage> Action)> _subscriptions =
            new Dictionary<MvxSubscriptionToken, (Type, Action<MvxMessage>)>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            var token = new MvxSubscriptionToken();
            // The delivery action is held by a strong reference, so it keeps receiving until
            // Unsubscribe. MvvmCross subscribes weakly by default and drops a subscriber once its
            // token is no longer referenced.
            lock (_subscriptions)
                _subscriptions[token] = (typeof(TMessage), message => deliveryAction((TMessage)message));
            return token;
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage
        {
            lock (_subscriptions)
                _subscriptions.Remove(token);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<Action<MvxMessage>> receivers;
            lock (_subscriptions)
                receivers = _subscriptions.Values.Where(s => s.Type == message.GetType()).Select(s => s.Action).ToList();
            receivers.ForEach(receive => receive(message));
        }
    }
}
