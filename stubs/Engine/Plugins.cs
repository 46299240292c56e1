// Stand-ins for the game's plug-ins that are services or devices: Firebase Messaging, Unity Ads,
// Unity IAP (billing: unpaid unless a test's own call says paid), the MNP native popups, the
// AudioController toolkit and NativeGallery. Each records what it was asked and prints it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Firebase.Messaging
{
    public class FirebaseMessage
    {
        public FirebaseMessage(IDictionary<string, string> data) { Data = data; }
        public IDictionary<string, string> Data { get; }
    }
    public class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) { Token = token; }
        public string Token { get; }
    }
    public class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
        public FirebaseMessage Message { get; }
    }
    /// <summary>Push messaging: a token or a message arrives when the caller raises it.</summary>
    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
        public static void RaiseToken(string token) => TokenReceived?.Invoke(null, new TokenReceivedEventArgs(token));
        public static void RaiseMessage(IDictionary<string, string> data) => MessageReceived?.Invoke(null, new MessageReceivedEventArgs(new FirebaseMessage(data)));
        public static void Reset() { TokenReceived = null; MessageReceived = null; }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
    public class ShowOptions { public Action<ShowResult> resultCallback { get; set; } }
    /// <summary>Ads: a video shown finishes at the end of the frame.</summary>
    public static class Advertisement
    {
        public static readonly List<string> Shown = new List<string>();
        /// <summary>
        /// Always true here; Unity Ads answers true only on the platforms it supports.
        /// </summary>
        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }
        /// <summary>
        /// This only marks the stub initialised, at once, and the game ID is not used.
        /// </summary>
        public static void Initialize(string gameId) => isInitialized = true;
        public static void Show(string placementId, ShowOptions showOptions)
        {
            Shown.Add(placementId);
            Console.WriteLine("[ad] " + placementId);
            // Every show ends as Finished, never Skipped or Failed, when the frame ends.
            Engine.endOfFrame.Add(() => showOptions?.resultCallback?.Invoke(ShowResult.Finished));
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
    using UnityEngine.Purchasing.Extension;

    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public string storeSpecificId => id;
        public ProductType type { get; }
    }
    public class ProductMetadata
    {
        /// <summary>
        /// These are fixed defaults, whereas Unity IAP fills the currency and the price string from
        /// the store's answer.
        /// </summary>
        public string isoCurrencyCode { get; set; } = "USD";
        public string localizedPriceString { get; set; } = "";
    }
    public class Product
    {
        public Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Always true here, whatever the store would say.
        /// </summary>
        public bool availableToPurchase => true;
    }
    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }
    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
        public Product purchasedProduct { get; }
    }
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }
    public class StandardPurchasingModule : IPurchasingModule { public static StandardPurchasingModule Instance() => new StandardPurchasingModule(); }
    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
        /// <summary>
        /// The modules passed in are ignored.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { definitions.Add(new ProductDefinition(id, type)); return this; }
    }

    /// <summary>Billing: every purchase answers unpaid, unless a test's own call set PayNextPurchase.</summary>
    public static class UnityPurchasing
    {
        /// <summary>Set by a test to let the next purchase be paid; it resets after that purchase and at Engine.Reset.</summary>
        public static bool PayNextPurchase;
        public static readonly List<string> Purchases = new List<string>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, new ProductCollection(builder.definitions.Select(d => new Product(d)).ToArray()));
            // Initialization always succeeds here, at the end of the frame, so OnInitializeFailed
            // is never called.
            Engine.endOfFrame.Add(() => listener.OnInitialized(store, store));
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }
            public ProductCollection products { get; }
            /// <summary>
            /// Returns this store as the extension, so asking for any type it does not implement,
            /// such as another store's extensions, throws InvalidCastException here.
            /// </summary>
            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
            /// <summary>
            /// Answers false at once, inside the call, and restores nothing.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) => callback(false);
            public void InitiatePurchase(Product product)
            {
                bool paid = PayNextPurchase;
                PayNextPurchase = false;
                Purchases.Add(product.definition.id);
                Console.WriteLine("[purchase] " + product.definition.id + (paid ? ": paid" : ": unpaid"));
                Engine.endOfFrame.Add(() =>
                {
                    // The ProcessPurchase result is not read, so returning Pending leaves nothing
                    // waiting here as Unity IAP would.
                    if (paid) listener.ProcessPurchase(new PurchaseEventArgs(product));
                    else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }
        }
    }
}

/// <summary>Native preloader: shown or hidden.</summary>
public static class MNP
{
    public static bool PreloaderShown { get; private set; }
    public static void ShowPreloader(string title, string message) { PreloaderShown = true; Console.WriteLine("[preloader] " + title + ": " + message); }
    public static void HidePreloader() => PreloaderShown = false;
}

/// <summary>Native popup: printed and recorded; a caller presses one of its actions or dismisses it.</summary>
public class MNPopup
{
    public static readonly List<MNPopup> Shown = new List<MNPopup>();
    readonly List<(string title, Action callback)> actions = new List<(string, Action)>();
    readonly List<Action> dismissListeners = new List<Action>();
    public MNPopup(string title, string message) { this.title = title; this.message = message; }
    public string title { get; }
    public string message { get; }
    public IEnumerable<string> Actions => actions.Select(a => a.title);
    public void AddAction(string title, Action callback) => actions.Add((title, callback));
    public void AddDismissListener(Action callback) => dismissListeners.Add(callback);
    public void Show()
    {
        Shown.Add(this);
        Console.WriteLine("[popup] " + title + ": " + message + " [" + string.Join(", ", Actions) + "]");
    }
    public void Press(string action) => actions.First(a => a.title == action).callback();
    public void Dismiss() { foreach (var d in dismissListeners) d(); }
}

public class AudioObject
{
    internal AudioObject(string id) { audioID = id; }
    public string audioID { get; }
    public bool IsPlaying() => AudioController.playing.Contains(this);
    public void Stop() => AudioController.playing.Remove(this);
}

/// <summary>Audio: what plays is recorded (and a category per clip, when a caller sets one).</summary>
public static class AudioController
{
    internal static readonly List<AudioObject> playing = new List<AudioObject>();
    public static readonly List<string> Played = new List<string>();
    public static readonly Dictionary<string, string> Categories = new Dictionary<string, string>();
    public static AudioObject Play(string audioID)
    {
        var a = new AudioObject(audioID);
        playing.Add(a);
        Played.Add(audioID);
        return a;
    }
    /// <summary>
    /// Volume, delay and start time are ignored, and the clip is recorded just as by Play.
    /// </summary>
    public static AudioObject PlayMusic(string audioID, float volume = 1, float delay = 0, float startTime = 0) => Play(audioID);
    public static bool Stop(string audioID) => playing.RemoveAll(a => a.audioID == audioID) > 0;
    public static bool IsPlaying(string audioID) => playing.Any(a => a.audioID == audioID);
    public static List<AudioObject> GetPlayingAudioObjectsInCategory(string categoryName, bool includePausedAudio = false) =>
        playing.Where(a => Categories.TryGetValue(a.audioID, out var c) && c == categoryName).ToList();
}

/// <summary>The device's gallery: a pick returns the path the caller set in PickedPath, or none.</summary>
public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }
    public delegate void MediaPickCallback(string path);
    public static string PickedPath;
    /// <summary>
    /// Answers at once, calling back inside the call; the title is only printed, mime and maxSize
    /// are ignored, and Granted is returned without asking for permission.
    /// </summary>
    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*", int maxSize = -1)
    {
        Console.WriteLine("[gallery] " + title + ": " + (PickedPath ?? "nothing picked"));
        callback(PickedPath);
        return Permission.Granted;
    }
    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true, bool linearColorSpace = false)
    {
        var tex = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(imagePath) };
        return File.Exists(imagePath) && tex.LoadImage(File.ReadAllBytes(imagePath)) ? tex : null;
    }
}
