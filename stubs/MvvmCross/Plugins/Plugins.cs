// Stand-in for the MvvmCross Messenger, File and DownloadCache plugins (5.x layout).
// Not the real library: plain code written from this project's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; }
    }

    public sealed class MvxSubscriptionToken
    {
        internal MvxSubscriptionToken(Type messageType, Delegate action)
        {
            MessageType = messageType;
            Action = action;
        }

        internal Type MessageType { get; }
        internal Delegate Action { get; }
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    /// <summary>Delivers each published message, on the publishing thread, to the subscribers of its type.</summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly List<MvxSubscriptionToken> _subscriptions = new List<MvxSubscriptionToken>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            var token = new MvxSubscriptionToken(typeof(TMessage), deliveryAction);
            lock (_subscriptions)
                _subscriptions.Add(token);
            return token;
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<MvxSubscriptionToken> targets;
            lock (_subscriptions)
                targets = _subscriptions.Where(s => s.MessageType.IsInstanceOfType(message)).ToList();
            foreach (var target in targets)
                target.Action.DynamicInvoke(message);
        }
    }

    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
        }
    }
}

namespace MvvmCross.Plugins.File
{
    /// <summary>Nothing in the app uses the file store, so loading registers nothing.</summary>
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded() { }
    }
}

namespace MvvmCross.Plugins.DownloadCache
{
    /// <summary>Nothing in the app uses the download cache, so loading registers nothing.</summary>
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded() { }
    }
}
