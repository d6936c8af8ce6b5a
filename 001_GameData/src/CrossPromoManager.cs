/*
 * Downloads a JSON promotion manifest from the configured URL, reads its version, force flag and
 * two banner lists, and decides whether the promo should be shown this session. Configure stores
 * the URL and starts a load only if Start has already run; otherwise Start begins the load, so the
 * two may be called in either order. A failed download clears the URL, leaving isConfigured false
 * until Configure is called again with a URL. Show saves the loaded version to PlayerPrefs so
 * later loads compare against it, and does nothing until a manifest has been parsed.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using RalteNex;

/*
 * Manages retrieving the newest manifest from server.
 *
 */
public class CrossPromoManager : GlobalSingletonBehaviour<CrossPromoManager> {

    /// <summary>
    /// PlayerPrefs key for the manifest version last saved by Show; a manifest with a higher
    /// version marks its banners as new.
    /// </summary>
    public const string PrevVersionKey = "PrevVersion";
    /// <summary>
    /// PlayerPrefs key set to 1 on the first manifest read; while it is still 0, shouldShow is
    /// forced false.
    /// </summary>
    public const string HasLaunchedBeforeKey = "HasLaunchedBefore";

    public int version { get; private set; }
    public bool shouldShow { get; private set; }
    public bool hasNewBanners { get; private set; }
    public List<CrossPromoBanner> banners { get; private set; }
    public List<CrossPromoBanner> smallBanners { get; private set; }
    public bool isLoading { get; private set; }
    public bool isConfigured {
        get { return !string.IsNullOrEmpty(_manifestUrl); }
    }

    bool _started;
    string _manifestUrl;
    bool _succesfullyLoaded;

    public override void DoAwake() {
        banners = new List<CrossPromoBanner>();
        smallBanners = new List<CrossPromoBanner>();
    }

    public void Configure(string manifestUrl) {
        // Repeating the current URL is ignored, so repeated calls don't start a second download.
        if (_manifestUrl == manifestUrl) {
            return;
        }

        _manifestUrl = manifestUrl;
        // Before Start runs only the URL is stored, and Start performs the load; a null URL just
        // clears the configuration.
        if (_started && _manifestUrl != null) {
            StartCoroutine(LoadManifest());
        }
    }

    // Should be used when the user sees the interstitial and by the
    // promos to save the settings for the next session calculation.
    public void Show() {
        // Without a parsed manifest the version would be the default 0, so nothing is saved.
        if (!_succesfullyLoaded) {
            return;
        }

        PlayerPrefs.SetInt(PrevVersionKey, version);
        PlayerPrefs.Save();

        // Now the user has seen all the updated banners and small banners.
        hasNewBanners = false;
        shouldShow = false;
    }

#region Private Methods

    void Start() {
        // Guards against a second load if Start is ever invoked again.
        if (_started) {
            return;
        }
        _started = true;

        if (!string.IsNullOrEmpty(_manifestUrl)) {
            StartCoroutine(LoadManifest());
        }
    }

    IEnumerator LoadManifest() {
        isLoading = true;
        // Appends a random query value so a cached copy isn't returned; '?' starts the query
        // unless the URL already has one, e.g. m.json becomes m.json?12345 and m.json?a=1 becomes
        // m.json?a=1&12345.
        var url = _manifestUrl + (_manifestUrl.IndexOf('?') < 0 ? "?" : "&") + Random.Range(0, int.MaxValue);
        using (var www = new WWW(url)) {
            // A request that is already finished is handled at once, without waiting a frame.
            if (www.isDone) {
                if (www.error != null) {
                    isLoading = false;
                    _manifestUrl = null;
                    yield break;
                } else {
                    isLoading = false;
                    ReadManifest(www);
                    yield break;
                }
            }

            yield return www;

            if (www.error != null) {
                isLoading = false;
                _manifestUrl = null;
                yield break;
            }

            isLoading = false;
            ReadManifest(www);
        }
    }

    void ReadManifest(WWW www) {
        ElementaryType root;
        // StreamReader picks the encoding from any byte-order mark; missing keys below fall back
        // to the given defaults.
        using (var memStream = new MemoryStream(www.bytes, false)) {
            using (var stream = new StreamReader(memStream, true)) {
                root = ElementaryType.ReadJson(new LitJson.JsonReader(stream));
            }
        }

        // Version number.
        version = root.Int("version", 0);

        // Whether the manifest is force shown each time there's
        // a new banner.
        var forceShow = root.Bool("force", false);

        // Have to save the PrevVersionKey in case the application
        // terminates while the cross promo is being displayed.
        var prevVersion = PlayerPrefs.GetInt(PrevVersionKey, 0);
        // E.g. saved version 3 and manifest version 5 gives true; equal versions give false.
        hasNewBanners = version > prevVersion;

        var notLaunchedBefore = PlayerPrefs.GetInt(HasLaunchedBeforeKey, 0) == 0;
        if (notLaunchedBefore) {
            PlayerPrefs.SetInt(HasLaunchedBeforeKey, 1);
            PlayerPrefs.Save();
            shouldShow = false;  // Don't show the first time.
        } else {
            // Shown only when there is something new and the manifest asks to force it.
            shouldShow = hasNewBanners && forceShow;
        }

        // Load the promo banners.
        banners.Clear();
        var bannersRoot = root.List("banners");
        if (bannersRoot != null) {
            // Grows capacity once up front so adding entries doesn't reallocate repeatedly.
            if (banners.Capacity < bannersRoot.Count) {
                banners.Capacity = bannersRoot.Count;
            }

            for (int i=0;i < bannersRoot.Count;i++) {
                // Entries whose Dictionary() is null are skipped, so the list may be shorter than
                // the manifest array.
                var bannerRoot = bannersRoot[i].Dictionary();
                if (bannerRoot == null) {
                    continue;
                }

                banners.Add(new CrossPromoBanner(bannerRoot));
            }
        }

        // Load the small promo banners.
        smallBanners.Clear();
        bannersRoot = root.List("bannersSmall");
        if (bannersRoot != null) {
            if (smallBanners.Capacity < bannersRoot.Count) {
                smallBanners.Capacity = bannersRoot.Count;
            }

            for (int i=0;i < bannersRoot.Count;i++) {
                var bannerRoot = bannersRoot[i].Dictionary();
                if (bannerRoot == null) {
                    continue;
                }

                smallBanners.Add(new CrossPromoBanner(bannerRoot));
            }
        }

        // Set only after both lists are rebuilt; Show checks it before saving the version.
        _succesfullyLoaded = true;
    }
#endregion
}
