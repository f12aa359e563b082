/*
 * Fetches per-game release data (versions, download links, patches, trailers, images, file sizes
 * and known issues) and publishes it through OnlineData and the static state property. Initialize
 * runs getOnlineVersionData, which reads a one-digit operation mode from a sheet the first time,
 * then downloads JSON from the main source. On a mode of one or more, or any request or format
 * failure, it hands off to fallbackGetOnlineVersionData, which reads a CSV sheet. Each loader
 * fills OnlineDataGame objects and starts image and size requests without waiting for them; their
 * results arrive later through each game's onDataUpdate. Every coroutine runs on
 * WindowManager.instance, and the image and size requests share URL-keyed caches.
 */
using System;
using UnityEngine;
using System.IO;
using System.Net;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Networking;
using Online;

/// <summary>
/// Every member is static, so there is a single shared retrieval process per application and its
/// state outlives any scene object.
/// </summary>
public class OnlineDataRetriever
{
    /// <summary>
    /// Lets listeners subscribe to state changes with a State argument through the serializable
    /// UnityEvent mechanism.
    /// </summary>
    public class StateEvent : UnityEvent<State>{ }

    /// <summary>
    /// Encoded sheet identifier for the fallback CSV source; it is decoded with Decrypt.Dealstca
    /// using offset -11 just before the request is built.
    /// </summary>
    public const string fallbackVersionControl = "2AOtI906Toe393N-9Oy4UUtNhxJO4L328p0y9yQm7mqd";

    /// <summary>
    /// Encoded sheet identifier for the operation-mode sheet, decoded with Decrypt.Destlit inside
    /// checkBasicMode.
    /// </summary>
    public const string modeControl = "?jHrRITa;x\u0012Ljq<nu]O\u007FABM)Or|_~\u0014`KT\u0006aj~u9glwh.";
    /// <summary>
    /// Encoded sheet identifier for the known-issues CSV, decoded with Decrypt.Dealstca using
    /// offset -14, a different offset from the fallback data sheet.
    /// </summary>
    public const string knownIssues = "55KENvYR9CjofElwBgmwROcpqsnzplc30FlmoHPMEK8O";

    /// <summary>
    /// Starts as NoConnexion, so listeners that read state before any download see the disconnected
    /// case.
    /// </summary>
    static State _state = State.NoConnexion;
    public static State state
    {
        get { return _state; }
        // The callback fires on every assignment, even when the value does not change, so
        // listeners can receive Connecting twice when the main source hands over to the fallback.
        private set { _state = value; updateStateCallback.Invoke(value); }
    }
    public static StateEvent updateStateCallback = new StateEvent();

    /// <summary>
    /// The mode check only runs while this is negative, so after one successful read later
    /// Initialize calls reuse the stored mode until Reset puts it back to -1.
    /// </summary>
    static sbyte basicMode = -1; // -2 = erreur, -1 = pas de connexion, 0 = main-server, 1 = fallback, 2 = maintenance
    /// <summary>
    /// Written by the JSON and CSV loaders and read by getOnlineVersionData right after the JSON
    /// load to decide whether to retry with the fallback source.
    /// </summary>
    static bool dataFormatError = false;

    /// <summary>
    /// An expression-bodied property, so the encoded address is decoded again on every access
    /// rather than stored.
    /// </summary>
    static string versionControl => Decrypt.Destlit("f\u007Fneo$\u0010#wy,+Gz*`h4E|l5ei|Seu&.jBs*pqi");

    /// <summary>
    /// One field shared by the mode, data and known-issues requests; each failure overwrites it, so
    /// it holds the most recent error, not necessarily the one behind the current state.
    /// </summary>
    public static string errorCode;

    static float _downloadPercentage;
    public static float downloadPercentage
    {
        get { return _downloadPercentage; }
        // Every assignment fires the callback, so progress listeners are notified once per frame
        // while a download loop is running.
        private set { _downloadPercentage = value; updateDownloadPercentageCallback.Invoke(); }
    }
    public static UnityEvent updateDownloadPercentageCallback = new UnityEvent();
    
    /// <summary>
    /// Refuses to run while a download is in progress, because clearing the data and mode
    /// mid-download would interleave two coroutines writing the same statics.
    /// </summary>
    public static void Reset()
    {
        if (state == State.Connecting)
            return;

        // Discards previously loaded games before basicMode is reset, so the next download
        // re-reads the operation mode before any data.
        OnlineData.Clear();
        state = State.NoConnexion;
        basicMode = -1;
        Initialize();
    }

    /// <summary>
    /// The Connecting guard makes repeated calls harmless while a download is already running; in
    /// any other state it starts a new download.
    /// </summary>
    public static void Initialize()
    {
        if (state == State.Connecting)
            return;

        StartCoroutine(getOnlineVersionData());
    }

    /// <summary>
    /// Downloads the mode sheet and stores its first character as a number in basicMode, using -1
    /// for "no connection" and -2 for any other failure.
    /// </summary>
    static IEnumerator checkBasicMode()
    {
        UnityWebRequest req = new UnityWebRequest(GoogleDrive.GetSheetDownloadLink(Decrypt.Destlit(modeControl), "0"));
        req.downloadHandler = new DownloadHandlerBuffer();
        req.SendWebRequest();
        
        while (!req.isDone)
            yield return null;

        // A response code of 0 means no HTTP answer arrived; basicMode becomes -1, not -2, so the
        // caller does not stop and still tries the main source.
        if (req.responseCode == 0)
        {
            errorCode = "HTTP 0/Assuming no connexion";
            Debug.LogError("Error on checking mode: " + errorCode);
            basicMode = -1;
            yield break;
        }

        if (req.result == UnityWebRequest.Result.ProtocolError)
        {
            // Turns the numeric status into text through the HttpStatusCode enum, for example 404
            // gives "HTTP 404/NotFound".
            errorCode = "HTTP " + req.responseCode.ToString() + "/" + ((HttpStatusCode)req.responseCode).ToString();
            Debug.LogWarning("Error on checking mode: " + errorCode);
            basicMode = -2;
            yield break;
        }
        else if (req.result == UnityWebRequest.Result.ConnectionError)
        {
            errorCode = req.error;
            Debug.LogWarning("Error on checking mode: " + errorCode);
            basicMode = -2;
            yield break;
        }
                    
        // Only the first character after trimming counts, so a body of " 2 maintenance" yields
        // mode 2 and an empty body yields -2.
        string text = req.downloadHandler.text.Trim();
        if (text.Length >= 1)
        {   // Sécurité si jamais le fichier est corrompu
            // A non-digit first character such as "x" fails the parse, and the branch overrides
            // the zero that TryParse writes with -2.
            if (!sbyte.TryParse(text[0].ToString(), out basicMode))
                basicMode = -2;
        }
        else
        {
            basicMode = -2;
        }
    }

    /// <summary>
    /// Main download path: sets Connecting, resolves the mode, downloads the JSON, and ends in
    /// Obtained, Error or MaintenanceMode, or hands control to the fallback coroutine.
    /// </summary>
    static IEnumerator getOnlineVersionData()
    {
        downloadPercentage = 0f;
        state = State.Connecting;

        // On vérifie d'abord les modes (active uniquement au premier téléchargement)
        if (basicMode < 0)
        {
            // Waits for the mode check so basicMode is settled before it is tested; a -1 result
            // (no HTTP answer) falls through to the main request.
            yield return StartCoroutine(checkBasicMode());
            if (basicMode == -2)
            {
                Debug.Log("Error on reading operation mode");
                state = State.Error;
                yield break;
            }
        }

        // Mode 2 stops here without any data request, so OnlineData keeps whatever it held before.
        if (basicMode == 2)
        {
            Debug.LogWarning("Maintenance mode activated");
            state = State.MaintenanceMode;
            yield break;
        }
        else if (basicMode >= 1)
        {
            // Any mode of 1 or above other than 2, for example 1 or 5, goes to the fallback; it is
            // started without waiting, and from then on that coroutine drives state.
            StartCoroutine(fallbackGetOnlineVersionData());
            yield break;
        }


        // With mode 0 or -1 the JSON is requested from the address decoded by versionControl.
        UnityWebRequest req = new UnityWebRequest(versionControl);
        req.downloadHandler = new DownloadHandlerBuffer();
        req.SendWebRequest();

        while (!req.isDone)
        {
            // downloadProgress runs from 0 to 1, so 0.42 is published as 42.
            downloadPercentage = (req.downloadProgress * 100f);
            yield return null;
        }
        downloadPercentage = 100f;

        // Every failure of the main request falls back to the CSV source instead of ending in
        // Error; only the fallback decides the final failure state.
        if (req.responseCode == 0)
        {
            errorCode = "HTTP 0/Assuming no connexion";
            Debug.LogWarning("Error on downloading data from main server " + errorCode + "\nUsing fallback server");
            StartCoroutine(fallbackGetOnlineVersionData());
            yield break;
        }

        if (req.result == UnityWebRequest.Result.ProtocolError)
        {
            errorCode = "HTTP " + req.responseCode.ToString() + "/" + ((HttpStatusCode)req.responseCode).ToString();
            Debug.LogWarning("Error on downloading data from main server " + errorCode + "\nUsing fallback server");
            StartCoroutine(fallbackGetOnlineVersionData());

            yield break;
        }
        else if (req.result == UnityWebRequest.Result.ConnectionError)
        {
            errorCode = req.error;
            Debug.LogWarning("Error on downloading data from main server " + errorCode + "\nUsing fallback server");
            StartCoroutine(fallbackGetOnlineVersionData());

            yield break;
        }

        // Waits for the whole JSON parse, including the awaited post-processing of each game,
        // before dataFormatError is read.
        yield return StartCoroutine(LoadOnlineDataFromJSON(JSON.Parse(req.downloadHandler.text)));
        if (dataFormatError)
        {
            // A malformed or empty JSON array is treated like a failed download and the fallback
            // is awaited; games already stored by the JSON loader are not cleared first.
            yield return StartCoroutine(fallbackGetOnlineVersionData());
            yield break;
        }

        // Obtained is set only after the JSON load reports no format error.
        state = State.Obtained;
        Debug.Log("### Online data from main server");
    }
    /// <summary>
    /// Fallback path: downloads the CSV sheet and loads it, ending in NoConnexion when no HTTP
    /// answer arrives, Error on other request failures, and Obtained otherwise.
    /// </summary>
    static IEnumerator fallbackGetOnlineVersionData()
    {
        downloadPercentage = 0f;
        state = State.Connecting;

        // The decoded identifier is trimmed before it is turned into a sheet download link for the
        // first tab, "0".
        UnityWebRequest req = new UnityWebRequest(GoogleDrive.GetSheetDownloadLink(Decrypt.Dealstca(fallbackVersionControl, -11).Trim(), "0"));
        req.downloadHandler = new DownloadHandlerBuffer();
        req.SendWebRequest();
        
        while (!req.isDone)
        {
            downloadPercentage = (req.downloadProgress * 100f);
            yield return null;
        }

        // Unlike the main path, a missing HTTP answer here ends the process with NoConnexion
        // rather than Error.
        if (req.responseCode == 0)
        {
            errorCode = "HTTP 0/Assuming no connexion";
            Debug.LogError("Error on downloading data " + errorCode);
            state = State.NoConnexion;
            yield break;
        }

        // Protocol and connection errors both end in Error with errorCode describing the cause.
        if (req.result == UnityWebRequest.Result.ProtocolError)
        {
            errorCode = "HTTP " + req.responseCode.ToString() + "/" + ((HttpStatusCode)req.responseCode).ToString();
            Debug.LogError("Error on downloading data " + errorCode);
            state = State.Error;
            yield break;
        }
        else if (req.result == UnityWebRequest.Result.ConnectionError)
        {
            errorCode = req.error;
            Debug.LogError("Error on downloading data " + errorCode);
            state = State.Error;
            yield break;
        }

        // The CSV loader is awaited, so the percentage stays below 100 until every game in the
        // sheet has been stored.
        yield return StartCoroutine(LoadOnlineDataFromCSV(CSVReader.New(req.downloadHandler.text)));

        // Progress reaches 100 only here, after loading, while the main path sets 100 as soon as
        // the request completes.
        downloadPercentage = 100f;
        state = State.Obtained;
        Debug.Log("### Online data from fallback server");
    }


    /// <summary>
    /// Downloads the known-issues sheet and passes it to LoadKnownIssuesFromCSV; failures only log
    /// and set errorCode, leaving state untouched.
    /// </summary>
    static IEnumerator fallbackGetKnownIssues()
    {
        // The sheet identifier is decoded with offset -14 and trimmed, then the first tab, "0", is
        // requested.
        UnityWebRequest req = new UnityWebRequest(GoogleDrive.GetSheetDownloadLink(Decrypt.Dealstca(knownIssues, -14).Trim(), "0"));
        req.downloadHandler = new DownloadHandlerBuffer();
        req.SendWebRequest();
        
        while (!req.isDone)
            yield return null;

        // Each failure leaves the loaded game data as it was; no known issues are added.
        if (req.responseCode == 0)
        {
            errorCode = "HTTP 0/Assuming no connexion";
            Debug.LogError("Error on downloading known issues data " + errorCode);
            yield break;
        }

        if (req.result == UnityWebRequest.Result.ProtocolError)
        {
            errorCode = "HTTP " + req.responseCode.ToString() + "/" + ((HttpStatusCode)req.responseCode).ToString();
            Debug.LogError("Error on downloading known issues data " + errorCode);
            yield break;
        }
        else if (req.result == UnityWebRequest.Result.ConnectionError)
        {
            errorCode = req.error;
            Debug.LogError("Error on downloading known issues data " + errorCode);
            yield break;
        }


        // The CSV text is wrapped in a CSVReader and processed before this coroutine ends.
        yield return StartCoroutine(LoadKnownIssuesFromCSV(CSVReader.New(req.downloadHandler.text)));
    }

    /// <summary>
    /// Expects a JSON array of game objects, each with "game" and a non-empty "Versions" array of
    /// per-platform entries; invalid entries set dataFormatError and are skipped while the rest
    /// still load.
    /// </summary>
    static IEnumerator LoadOnlineDataFromJSON(JSONNode data)
    {
        dataFormatError = false;

        // An empty or non-array root counts as a format error, so the caller switches to the
        // fallback source.
        if (data.AsArray.Count == 0)
            dataFormatError = true;

        foreach (System.Collections.Generic.KeyValuePair<string, JSONNode> jsonDataGame in data.AsArray)
        {
            JSONNode ch = jsonDataGame.Value;

            // A game entry missing "game" or "Versions", or with an empty "Versions" array, is
            // skipped entirely and nothing is stored for it.
            if (!ch.HasKey("game") || !ch.HasKey("Versions"))
                dataFormatError = true;
            else if (ch["Versions"].AsArray.Count == 0)
                dataFormatError = true;

            else
            {
                Game game = Game.Nothing;
                // The result of the name parse is not checked, so a game name that does not parse
                // still reaches the rest of the loop with the value TryParse leaves behind.
                Enum.TryParse(ch["game"].Value, true, out game);

                OnlineDataGame odg = new OnlineDataGame();

                foreach (System.Collections.Generic.KeyValuePair<string, JSONNode> jsonDataVersion in ch["Versions"].AsArray)
                {
                    JSONNode ch2 = jsonDataVersion.Value;

                    if (!ch2.HasKey("platform") || !ch2.HasKey("curVerNum") || !ch2.HasKey("URL"))
                        dataFormatError = true;

                    else
                    {
                        // Entries for Game.Nothing must also carry "earSupVerNum" and "unsupVer";
                        // without them only that platform entry is skipped.
                        if (game == Game.Nothing && (!ch2.HasKey("earSupVerNum") || !ch2.HasKey("unsupVer")))
                        {
                            dataFormatError = true;
                            continue;
                        }

                        Platform platform = Platform.Linux;
                        // A platform name that does not parse, case-insensitively, skips that
                        // entry and flags a format error.
                        if (!Enum.TryParse<Platform>(ch2["platform"].Value, true, out platform))
                            dataFormatError = true;
                        else
                        {
                            OnlineDataGamePlatform odgp = new OnlineDataGamePlatform();

                            // Version text is normalized before parsing: "1,2,3," loses its
                            // trailing comma and becomes "1.2.3".
                            string curVerNum = ch2["curVerNum"].Value.Trim().Trim(',').Replace(",", ".");
                            odgp.curVerNum = Version.CreateFromFullNumber(curVerNum);

                            odgp.URL = ch2["URL"].Value.Trim().Trim(',');

                            // bool.TryParse writes false on failure, so an absent or non-boolean
                            // "encrypted" value leaves the platform unencrypted.
                            bool.TryParse(ch2["encrypted"], out odgp.encrypted);

                            // A JSON null stores null; an absent key leaves the field at its
                            // default.
                            if (ch2.HasKey("versionIcon"))
                                odgp.versionIcon = ch2["versionIcon"].IsNull ? null : ch2["versionIcon"].Value.Trim();

                            if (ch2.HasKey("versionLogo"))
                                odgp.versionLogo = ch2["versionLogo"].IsNull ? null : ch2["versionLogo"].Value.Trim();


                            // A game counts as available when at least one platform has a usable
                            // version and a non-blank URL.
                            if (!Version.IsUnavailable(odgp.curVerNum) && !string.IsNullOrWhiteSpace(odgp.URL))
                                odg.anyPlatformAvailable = true;


                            if (game == Game.Nothing)
                            {
                                // A JSON null for "earSupVerNum" stores null instead of a parsed
                                // version.
                                odgp.earSupVerNum = ch2["earSupVerNum"].IsNull ? null : Version.CreateFromFullNumber(ch2["earSupVerNum"].Value.Trim().Trim(',').Replace(",", "."));

                                if (ch2.HasKey("unsupVer") && !ch2["unsupVer"].IsNull)
                                {
                                    List<UnsupVerData> unsupVersions = new List<UnsupVerData>();
                                    // Three forms are accepted: an array of objects, an array of
                                    // plain strings, or one string of versions separated by
                                    // semicolons.
                                    if (ch2["unsupVer"].IsArray)
                                    {
                                        foreach (System.Collections.Generic.KeyValuePair<string, JSONNode> jsonDataVersion2 in ch2["unsupVer"])
                                        {
                                            JSONNode ch3 = jsonDataVersion2.Value;

                                            UnsupVerData uvd = new UnsupVerData();

                                            // An object carrying both keys takes the flag from its
                                            // boolean; bool.TryParse leaves false on unparseable
                                            // text.
                                            if (ch3.HasKey("version") && ch3.HasKey("includeRentavex"))
                                            {
                                                uvd.version = Version.CreateFromFullNumber(ch3["version"]);
                                                bool.TryParse(ch3["includeRentavex"], out uvd.includeRentavex);
                                            }
                                            else if (ch3.HasKey("version"))
                                            {
                                                // Without the explicit flag a leading "!" marks the
                                                // entry: "!1.4" gives version 1.4 with
                                                // includeRentavex true.
                                                uvd.version = Version.CreateFromFullNumber(ch3["version"].Value.TrimStart('!'));
                                                uvd.includeRentavex = ch3["version"].Value.StartsWith("!");
                                            }
                                            else if (ch3.IsString)
                                            {
                                                uvd.version = Version.CreateFromFullNumber(ch3.Value.TrimStart('!'));
                                                uvd.includeRentavex = ch3.Value.StartsWith("!");
                                            }

                                            unsupVersions.Add(uvd);
                                        }
                                    }
                                    else if (ch2["unsupVer"].IsString)
                                        foreach (string txtVer in ch2["unsupVer"].Value.Split(';'))
                                        {
                                            // String form: "1.0;!1.1" produces two entries, the
                                            // second flagged through its "!" prefix.
                                            UnsupVerData uvd = new UnsupVerData();
                                            uvd.version = Version.CreateFromFullNumber(txtVer.TrimStart('!'));
                                            uvd.includeRentavex = txtVer.StartsWith("!");

                                            unsupVersions.Add(uvd);
                                        }
                                    odgp.unsupVer = unsupVersions.ToArray();
                                }
                            }
                            else
                            {
                                if (ch2.HasKey("patches") && !ch2["patches"].IsNull)
                                {
                                    List<PatchData> patches = new List<PatchData>();
                                    // Patches accept the same three shapes as unsupVer: objects,
                                    // "version;URL" strings in an array, or one newline-separated
                                    // string.
                                    if (ch2["patches"].IsArray)
                                    {
                                        foreach (System.Collections.Generic.KeyValuePair<string, JSONNode> jsonDataVersion2 in ch2["patches"])
                                        {
                                            JSONNode ch3 = jsonDataVersion2.Value;

                                            PatchData pd = new PatchData();

                                            // An object with an explicit "versionPlus" boolean
                                            // uses it; otherwise a trailing "+" on the version
                                            // sets it.
                                            if (ch3.HasKey("version") && ch3.HasKey("versionPlus") && ch3.HasKey("URL"))
                                            {
                                                pd.version = Version.CreateFromFullNumber(ch3["version"]);
                                                bool.TryParse(ch3["versionPlus"], out pd.versionPlus);
                                                pd.URL = ch3["URL"].Value;
                                            }
                                            else if (ch3.HasKey("version") && ch3.HasKey("URL"))
                                            {
                                                // The "+" is removed before parsing, so "2.1+" gives
                                                // version 2.1 with versionPlus true.
                                                pd.version = Version.CreateFromFullNumber(ch3["version"].Value.TrimEnd('+'));
                                                pd.versionPlus = ch3["version"].Value.EndsWith("+");
                                                pd.URL = ch3["URL"].Value;
                                            }
                                            else if (ch3.IsString && ch3.Value.Contains(';'))
                                            {
                                                // The split is limited to two parts, so only the
                                                // first ";" separates: "1.3+;a;b" gives version 1.3,
                                                // versionPlus true and URL "a;b".
                                                pd.version = Version.CreateFromFullNumber(ch3.Value.Split(';', 2)[0].TrimEnd('+'));
                                                pd.versionPlus = ch3.Value.Split(';', 2)[0].EndsWith("+");
                                                pd.URL = ch3.Value.Split(';', 2)[1];
                                            }
                                            
                                            patches.Add(pd);
                                        }
                                    }
                                    else if (ch2["patches"].IsString)
                                        foreach (string patch in ch2["patches"].Value.Split('\n'))
                                        {
                                            // Lines without a ";" are skipped, so blank lines in
                                            // the string do not produce entries.
                                            if (!patch.Contains(';')) continue;
                                            PatchData pd = new PatchData();
                                            pd.version = Version.CreateFromFullNumber(patch.Split(';', 2)[0].TrimEnd('+'));
                                            pd.versionPlus = patch.Split(';', 2)[0].EndsWith("+");
                                            pd.URL = patch.Split(';', 2)[1];

                                            patches.Add(pd);
                                        }
                                    odgp.patches = patches.ToArray();
                                }
                            }

                            // Reached only for entries that passed every check, so a rejected
                            // platform is absent from the game's data.
                            odg.platformDependentData.Add(platform, odgp);
                        }
                    }
                }

                if (ch.HasKey("trailerID"))
                    odg.trailerID = ch["trailerID"].IsNull ? null : ch["trailerID"].Value.Trim();
                if (ch.HasKey("trailerListID"))
                    odg.trailerListID = ch["trailerListID"].IsNull ? null : ch["trailerListID"].Value.Trim();

                // The thumbnail is not awaited; the callback fills trailerPic later and announces
                // it through onDataUpdate.
                StartCoroutine(GetTrailerThumb(odg.trailerID, (Sprite spr) =>
                {
                    odg.trailerPic = spr;
                    odg.onDataUpdate.Invoke("trailerPic");
                }));

                // The post-processing step is awaited so the requests below see its effect on the
                // game data.
                yield return StartCoroutine(PostProcessExternalBuildersData(odg));

                // Icon, logo and size requests start in parallel without waiting; each callback
                // stores its result and raises onDataUpdate with the name of the updated field.
                StartCoroutine(GetVersionIcon(game, odg, (Sprite spr) =>
                {
                    odg.versionIconSpr = spr;
                    odg.onDataUpdate.Invoke("versionIcon");
                }));
                StartCoroutine(GetVersionLogo(game, odg, (Sprite spr) =>
                {
                    odg.versionLogoSpr = spr;
                    odg.onDataUpdate.Invoke("versionLogo");
                }));

                // Sizes go through the shared cache, so several games or patches pointing at the
                // same URL trigger only one HEAD request.
                StartCoroutine(GetBuildSize(odg.URL, (long downloadSize) =>
                {
                    odg.downloadSize = downloadSize;
                    odg.onDataUpdate.Invoke("downloadSize");
                }));
                // Each patch gets its own size request; all of them report through the same
                // "patches.downloadSize" notification.
                if (odg.patches != null)
                    foreach (PatchData pd in odg.patches)
                    {
                        StartCoroutine(GetBuildSize(pd.URL, (long downloadSize) =>
                        {
                            pd.downloadSize = downloadSize;
                            odg.onDataUpdate.Invoke("patches.downloadSize");
                        }));
                    }

                // The game is stored while image and size requests may still be running, so
                // listeners must rely on onDataUpdate for those fields.
                OnlineData.Set(game, odg);
            }
        }
    }
    /// <summary>
    /// Reads a sheet with one column per game and one row per field suffixed by platform, builds an
    /// OnlineDataGame for every column and every Platform value, then starts the known-issues
    /// download.
    /// </summary>
    static IEnumerator LoadOnlineDataFromCSV(CSVReader csvReader)
    {
        dataFormatError = false;

        List<OnlineDataGame> odgs = new List<OnlineDataGame>();

        foreach (string columnID in csvReader.GetSimpleColumns())
        {
            Game game = Game.Nothing;
            // Only the text before the first "_" names the game, so a column "abc_2" is parsed as
            // "abc".
            Enum.TryParse(columnID.Split('_', 2)[0], true, out game);

            OnlineDataGame odg = new OnlineDataGame();
            odg.trailerID = csvReader.SafeParse("trailerID", columnID, "", false);
            odg.trailerListID = csvReader.SafeParse("trailerListID", columnID, "", false);

            StartCoroutine(GetTrailerThumb(odg.trailerID, (Sprite spr) =>
            {
                odg.trailerPic = spr;
                odg.onDataUpdate.Invoke("trailerPic");
            }));

            // Unlike the JSON path, every Platform value gets an entry, filled from defaults when
            // the sheet has no matching row.
            foreach (Platform platform in Enum.GetValues(typeof(Platform)))
            {
                string pf = "." + platform.ToString().ToLower().Substring(0, 3); // win -> .win | linux -> .lin | mac -> .mac

                OnlineDataGamePlatform odgp = new OnlineDataGamePlatform();

                // A missing cell yields "9999.9999.9999.9999" instead of an empty string, so the
                // version parse always receives a full version.
                string curVerNum = csvReader.SafeParse("curVerNum" + pf, columnID, "9999.9999.9999.9999", false).Trim().Trim(',').Replace(",", ".");
                odgp.curVerNum = Version.CreateFromFullNumber(curVerNum);

                odgp.earSupVerNum = Version.CreateFromFullNumber(csvReader.SafeParse("earSupVerNum" + pf, columnID, "9999.9999.9999.9999", false).Trim().Trim(',').Replace(",", "."));

                odgp.URL = csvReader.SafeParse("URL" + pf, columnID, "", false).Trim().Trim(',');

                // The default is "False", and bool.TryParse writes false on anything unparseable.
                bool.TryParse(csvReader.SafeParse("encrypted" + pf, columnID, "False", true), out odgp.encrypted);

                odgp.versionIcon = csvReader.SafeParse("versionIcon" + pf, columnID, "", false).Trim();
                odgp.versionLogo = csvReader.SafeParse("versionLogo" + pf, columnID, "", false).Trim();

                List<UnsupVerData> unsupVersions = new List<UnsupVerData>();
                // Empty pieces are skipped, so a trailing ";" or an empty cell adds no entry.
                foreach (string csvVer in csvReader.SafeParse("unsupVer" + pf, columnID, "", false).Trim().Split(';'))
                {
                    if (!string.IsNullOrEmpty(csvVer))
                    {
                        UnsupVerData uvd = new UnsupVerData();
                        uvd.includeRentavex = csvVer.StartsWith("!");
                        // The "!" prefix sets the flag and is cut off before parsing: "!1.2" gives
                        // version 1.2 with includeRentavex true.
                        uvd.version = Version.CreateFromFullNumber(uvd.includeRentavex ? csvVer.Substring(1) : csvVer);
                        unsupVersions.Add(uvd);
                    }
                }
                odgp.unsupVer = unsupVersions.ToArray();

                List<PatchData> patches = new List<PatchData>();
                foreach (string csvPatch in csvReader.SafeParse("patches" + pf, columnID, "", false).Trim().Split('\n'))
                {
                    string[] arr = csvPatch.Split(';', 2);
                    // A line needs text on both sides of the first ";"; lines like "1.0;" or plain
                    // text are dropped.
                    if (arr.Length == 2 && !string.IsNullOrEmpty(arr[0]) && !string.IsNullOrEmpty(arr[1]))
                    {
                        PatchData pd = new PatchData();
                        pd.versionPlus = arr[0].EndsWith("+");
                        // Both a leading "!" and a trailing "+" are stripped before parsing; only
                        // the "+" affects versionPlus.
                        pd.version = Version.CreateFromFullNumber(arr[0].TrimStart('!').TrimEnd('+'));
                        pd.URL = arr[1];
                        patches.Add(pd);
                    }
                }
                odgp.patches = patches.ToArray();


                // Same availability rule as the JSON loader: a usable version plus a non-blank URL
                // on at least one platform.
                if (!Version.IsUnavailable(odgp.curVerNum) && !string.IsNullOrWhiteSpace(odgp.URL))
                    odg.anyPlatformAvailable = true;

                odg.platformDependentData.Add(platform, odgp);
            }
            
            // Awaiting here, per column, makes the whole CSV load run at least one frame per game.
            yield return StartCoroutine(PostProcessExternalBuildersData(odg));

            StartCoroutine(GetVersionIcon(game, odg, (Sprite spr) =>
            {
                odg.versionIconSpr = spr;
                odg.onDataUpdate.Invoke("versionIcon");
            }));
            StartCoroutine(GetVersionLogo(game, odg, (Sprite spr) =>
            {
                odg.versionLogoSpr = spr;
                odg.onDataUpdate.Invoke("versionLogo");
            }));

            StartCoroutine(GetBuildSize(odg.URL, (long downloadSize) =>
            {
                odg.downloadSize = downloadSize;
                odg.onDataUpdate.Invoke("downloadSize");
            }));
            if (odg.patches != null)
                foreach (PatchData pd in odg.patches)
                {
                    StartCoroutine(GetBuildSize(pd.URL, (long downloadSize) =>
                    {
                        pd.downloadSize = downloadSize;
                        odg.onDataUpdate.Invoke("patches.downloadSize");
                    }));
                }

            // The game is stored before the next column, so it exists in OnlineData when the
            // known-issues loader looks it up.
            OnlineData.Set(game, odg);
            odgs.Add(odg);
        }

        // Download known issues after config to allow updating odgs later
        StartCoroutine(fallbackGetKnownIssues());
    }

    /// <summary>
    /// Attaches known issues to the games and platforms already in OnlineData, then notifies each
    /// affected game.
    /// </summary>
    static IEnumerator LoadKnownIssuesFromCSV(CSVReader csvReader)
    {
        List<OnlineDataGame> odgs = new List<OnlineDataGame>();

        // An empty sheet, or one whose first cell begins with "Notfound: " or "Error: ", is
        // ignored without touching any game.
        if (csvReader.lines.Count <= 0 || csvReader.lines[0].items[0].StartsWith("Notfound: ") || csvReader.lines[0].items[0].StartsWith("Error: "))
            yield break;

        foreach (CSVLine csvLine in csvReader.lines)
        {
            // The header row has the ID "ID" and holds column names, not an issue.
            if (csvLine.ID == "ID")
                continue;

            Game game = Game.Nothing;
            Enum.TryParse(csvReader.GetCell(csvLine, csvReader.GetColumnIDIndex("game")), true, out game);

            // Both "\r\n" and "\n\r" become "\n" first, so each build line is separated the same
            // way whatever line endings the cell uses.
            string[] builds = csvReader.GetCell(csvLine, csvReader.GetColumnIDIndex("builds")).Replace("\r\n", "\n").Replace("\n\r", "\n").Split('\n');

            KnownIssuesManager.Type type = KnownIssuesManager.Type.Generic;
            Enum.TryParse(csvReader.GetCell(csvLine, csvReader.GetColumnIDIndex("type")), true, out type);

            Dictionary<string, string> desc = new Dictionary<string, string>();
            // A description is kept only for languages that have a "descr_" column, for example
            // "descr_fr" for the language "fr".
            foreach (string lang in Localization.languages)
                if (csvReader.GetColumns().Contains("descr_" + lang))
                    desc.Add(lang, csvReader.GetCell(csvLine, csvReader.GetColumnIDIndex("descr_" + lang)));
            // One KnownIssue instance is shared by every build listed on this row.
            KnownIssue ki = new KnownIssue(type, desc);
            foreach (string build in builds)
            {
                // The split keeps at most two parts, so "win/1.2/x" gives platform "win" and
                // version text "1.2/x".
                string[] data = build.Split(new char[] { '/' }, 2);
                
                if (data.Length == 2)
                {
                    string platform = data[0].Trim().ToLower();
                    // "lin" is expanded to "linux" before the case-insensitive enum parse.
                    if (platform == "lin") platform = "linux";
                    string version = data[1].Trim().ToLower();

                    Platform pl = Platform.Win;
                    if (Enum.TryParse(platform, true, out pl))
                    {
                        Version v = Version.CreateFromFullNumber(version);
                        OnlineDataGame odg = OnlineData.Get(game);
                        // This assumes the game and platform were stored by an earlier data load,
                        // which is why the known-issues download starts only after the CSV loop.
                        odg.platformDependentData[pl].knownIssues.Add(v, ki);

                        // A game is added once for each matching build, so it can receive the
                        // "knownIssues" notification several times.
                        odgs.Add(odg);
                    }
                }
            }
        }

        foreach (OnlineDataGame odg in odgs)
            odg.onDataUpdate.Invoke("knownIssues");
    }

    /// <summary>
    /// Currently completes immediately; both loaders still await it before starting image and size
    /// requests.
    /// </summary>
    public static IEnumerator PostProcessExternalBuildersData(OnlineDataGame odg)
    {
        yield break;
    }

    /// <summary>
    /// Finds the download size of a URL with a HEAD request and caches it; -1 in the cache marks a
    /// request still in progress.
    /// </summary>
    public static IEnumerator GetBuildSize(string updateURL, UnityAction<long> onFinished = null)
    {
        if (sizesCache == null)
            sizesCache = new Dictionary<string, long>();

        long downloadSize_temp = 0;

        // An empty URL or one of three reserved values reports size 0 at once without any request
        // or cache entry.
        if (string.IsNullOrEmpty(updateURL) || updateURL.ToLower() == "cl.fr" || updateURL.ToLower() == "immubuild" || updateURL.ToLower() == "cloudbuild")
        {
            onFinished?.Invoke(downloadSize_temp);
            yield break;
        }

        // A cached URL never triggers a new request; callers wait while the entry is -1 and then
        // receive the stored size.
        if (sizesCache.ContainsKey(updateURL))
        {
            // The wait ends when the first request stores a size or removes the entry after a
            // failure; without a callback there is nothing to wait for.
            if (onFinished != null && sizesCache[updateURL] == -1)
                yield return new WaitWhile(() => sizesCache.ContainsKey(updateURL) && sizesCache[updateURL] == -1);

            // If the first request failed the entry is gone and a waiting caller gets no callback
            // at all.
            if (onFinished != null && sizesCache.ContainsKey(updateURL))
                onFinished(sizesCache[updateURL]);

            yield break;
        }
        
        // The -1 placeholder is added before the request so concurrent calls for the same URL wait
        // instead of issuing their own HEAD requests.
        sizesCache.Add(updateURL, -1);

        UnityWebRequest req = new UnityWebRequest(updateURL);
        // A HEAD request returns headers only, so the size is known without downloading the build.
        req.method = "HEAD";
        req.SendWebRequest();
        yield return new WaitUntil(() => req.isDone);

        if (req.result == UnityWebRequest.Result.ProtocolError)
        {
            Debug.LogError("Size request error: HTTP " + req.responseCode.ToString() + "/" + ((HttpStatusCode)req.responseCode).ToString() + " (on url: " + updateURL + ")");

            // Failed URLs are removed from the cache, so a later call retries instead of reusing a
            // failure.
            sizesCache.Remove(updateURL);
        }
        else if (req.result == UnityWebRequest.Result.ConnectionError)
        {
            Debug.LogError("Size request error: " + req.error + " (on url: " + updateURL + ")");

            sizesCache.Remove(updateURL);
        }
        else
        {
            // A missing or non-numeric Content-Length parses to 0, which is cached as the size.
            long.TryParse(req.GetResponseHeader("Content-Length"), out downloadSize_temp);
            sizesCache[updateURL] = downloadSize_temp;
        }

        // The original caller always gets a callback, with 0 after a failure.
        onFinished?.Invoke(downloadSize_temp);
    }

    /// <summary>
    /// Returns the cached size, -1 while a request is in progress, or 0 for an unknown URL.
    /// </summary>
    public static long GetCachedSize(string updateURL)
    {
        if (sizesCache == null)
            sizesCache = new Dictionary<string, long>();

        if (sizesCache.ContainsKey(updateURL))
            return sizesCache[updateURL];
        
        return 0;
    }
    /// <summary>
    /// Overwrites any entry, including a -1 placeholder, which also releases callers waiting on
    /// that URL with the given size.
    /// </summary>
    public static void ManuallySetCachedSize(string updateURL, long downloadSize)
    {
        if (sizesCache == null)
            sizesCache = new Dictionary<string, long>();

        if (sizesCache.ContainsKey(updateURL))
            sizesCache[updateURL] = downloadSize;
        else
            sizesCache.Add(updateURL, downloadSize);
    }


    /// <summary>
    /// Keyed by URL; -1 marks a request in flight and other values are sizes in bytes.
    /// </summary>
    static Dictionary<string, long> sizesCache = new Dictionary<string, long>();
    /// <summary>
    /// Keyed by URL; a null value marks an image still downloading.
    /// </summary>
    static Dictionary<string, Sprite> imagesCache = new Dictionary<string, Sprite>();

    /// <summary>
    /// Uses the platform's explicit versionIcon when set; otherwise derives a path from the game
    /// and the first two version numbers.
    /// </summary>
    public static IEnumerator GetVersionIcon(Game game, OnlineDataGame odg, UnityAction<Sprite> onFinished)
    {
        // The derived path joins num1 and num2 then "X", so version 3.1 gives "31X"; Game.Nothing
        // or an unavailable version gives null, and GetImage then does nothing.
        string _versionIcon = game == Game.Nothing || Version.IsUnavailable(odg.curVerNum) ? null :
                              game == Game.LyokoConquerors
                            ? "https://media.example/versionLogos/LOGO_lc_" + odg.curVerNum.num1.ToString() + odg.curVerNum.num2.ToString() + "X.png"
                            : "https://media.example/versionLogos/LOGO_" + game.ToString().ToLower() + "_" + odg.curVerNum.num1.ToString() + odg.curVerNum.num2.ToString() + "X.png";

        // A 404 is expected for derived paths, since not every version has an image, so it is
        // logged only for explicitly configured images.
        bool skip404 = string.IsNullOrEmpty(odg.versionIcon);
        yield return StartCoroutine(GetImage(skip404 ? _versionIcon : odg.versionIcon, onFinished, skip404));
    }
    /// <summary>
    /// Same selection as GetVersionIcon, using the title image path and the versionLogo field.
    /// </summary>
    public static IEnumerator GetVersionLogo(Game game, OnlineDataGame odg, UnityAction<Sprite> onFinished)
    {
        string _versionLogo = game == Game.Nothing || Version.IsUnavailable(odg.curVerNum) ? null :
                              game == Game.LyokoConquerors 
                            ? "https://media.example/versionLogos/TITLE_lc_" + odg.curVerNum.num1.ToString() + odg.curVerNum.num2.ToString() + "X.png" 
                            : "https://media.example/versionLogos/TITLE_" + game.ToString().ToLower() + "_" + odg.curVerNum.num1.ToString() + odg.curVerNum.num2.ToString() + "X.png";

        bool skip404 = string.IsNullOrEmpty(odg.versionLogo);
        yield return StartCoroutine(GetImage(skip404 ? _versionLogo : odg.versionLogo, onFinished, skip404));
    }

    /// <summary>
    /// Builds the medium-size video thumbnail address from the trailer ID; an empty ID skips the
    /// request and the callback.
    /// </summary>
    public static IEnumerator GetTrailerThumb(string trailerID, UnityAction<Sprite> onFinished)
    {
        if (!string.IsNullOrEmpty(trailerID))
            yield return StartCoroutine(GetImage("https://i.ytimg.com/vi/" + trailerID + "/mqdefault.jpg", onFinished));
    }

    /// <summary>
    /// Downloads an image as a texture, wraps it in a Sprite and caches it by URL; failures leave
    /// no cache entry and call no callback.
    /// </summary>
    public static IEnumerator GetImage(string imageURL, UnityAction<Sprite> onFinished, bool skip404 = false)
    {
        // "-" is treated like an empty address, so a sheet cell can explicitly disable an image.
        if (string.IsNullOrEmpty(imageURL) || imageURL == "-")
            yield break;

        if (imagesCache == null)
            imagesCache = new Dictionary<string, Sprite>();

        // A cached URL is never downloaded again; callers wait while the entry is null and then
        // receive the shared Sprite.
        if (imagesCache.ContainsKey(imageURL))
        {
            if (onFinished != null && imagesCache[imageURL] == null)
                yield return new WaitWhile(() => imagesCache.ContainsKey(imageURL) && imagesCache[imageURL] == null);

            if (onFinished != null && imagesCache.ContainsKey(imageURL))
                onFinished(imagesCache[imageURL]);

            yield break;
        }

        // The null placeholder is added before the request so concurrent callers wait for this
        // download instead of starting another.
        imagesCache.Add(imageURL, null);

        UnityWebRequest req = new UnityWebRequest(imageURL);
        req.downloadHandler = new DownloadHandlerTexture();
        req.SendWebRequest();
        while (!req.isDone)
            yield return null;

        if (req.result == UnityWebRequest.Result.ProtocolError)
        {
            // The error is logged unless it is a 404 and the caller asked to skip 404s.
            if (req.responseCode != 404 || !skip404)
            {
                Debug.LogError("Get image error: HTTP " + req.responseCode.ToString() + "/" + ((HttpStatusCode)req.responseCode).ToString() + " (on url: " + imageURL + ")");
            }

            // Removing the entry lets a later call retry and releases waiters without a callback.
            imagesCache.Remove(imageURL);
        }
        else if (req.result == UnityWebRequest.Result.ConnectionError)
        {
            Debug.LogError("Get image error: " + req.error + " (on url: " + imageURL + ")");

            imagesCache.Remove(imageURL);
        }
        else
        {
            Texture2D tex = ((DownloadHandlerTexture)req.downloadHandler).texture;
            // The sprite covers the whole texture with its pivot at the center.
            Sprite spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f, .5f));
            imagesCache[imageURL] = spr;
            
            onFinished?.Invoke(spr);
        }
    }
    
    /// <summary>
    /// All coroutines here run on WindowManager.instance, so that instance must exist and stay
    /// active; Unity stops them if its object is disabled or destroyed.
    /// </summary>
    static Coroutine StartCoroutine(IEnumerator enumerator)
    {
        return WindowManager.instance.StartCoroutine(enumerator);
    }
    
    /// <summary>
    /// Values published through the state property to describe the retrieval process.
    /// </summary>
    public enum State
    {
        NoConnexion,
        Connecting,
        Obtained,
        Error,
        MaintenanceMode
    }
}
