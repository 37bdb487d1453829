/*
 * Builds Unity Resources paths by joining fixed prefixes or format strings with species, trait,
 * environment, genre and round IDs. It then instantiates the prefabs at those paths and parents
 * them under mount objects passed in by the caller. Mount methods clear the mount first, so each
 * mount holds only the newest content, and a null ID leaves it empty. Species environments are
 * looked up through DataManager. Printing builds a poster or loads a texture, then defers the
 * print to the end of the frame through a coroutine on ScreenManager, with optional cleanup one
 * frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ContentUtils
{
    /// <summary>
    /// Prefix constants are completed by plain concatenation with no separator, so IDs must match
    /// the prefab file-name suffixes exactly.
    /// </summary>
    private const string PREFIX_GAMEPLAY_ACTOR = "prefabs/CompleteGameElements/AnimalPhotos/CardAnimals/CardAnimationIdle"; // + speciesID
    private const string PREFIX_GAMEPLAY_BACKGROUND = "prefabs/CompleteGameElements/AnimalPhotos/CardAnimals/CardBackground"; // + ecosystemID

    private const string PREFIX_BIO_ACTOR = "prefabs/CompleteGameElements/AnimalPhotos/CardAnimals/CardAnimationIdle"; // + speciesID
    private const string PREFIX_BIO_CLOSEUP = "prefabs/CompleteGameElements/AnimalPhotos/EncyclopdiaAnimals/EncyclopediaPhotoCloseUp"; // + speciesID
    private const string PREFIX_BIO_TRAIT = "prefabs/CompleteGameElements/AnimalPhotos/EncyclopediaTraits/EncyclopediaPhoto"; // + traitID
    private const string PREFIX_BIO_BACKGROUND = "prefabs/CompleteGameElements/AnimalPhotos/EncyclopdiaAnimals/EncyclopediaPhotoBackground"; // + ecosystemID
    /// <summary>
    /// In this format string the species ID fills the first slot and the trait ID the second.
    /// </summary>
    public const string BIO_TRAIT_SRC = "prefabs/CompleteGameElements/AnimalPhotos/EncyclopediaTraits/{0}-{1}"; // {0} species ID {1} trait ID

    private const string PREFIX_POSTER_ACTOR = "prefabs/CompleteGameElements/AnimalPhotos/PosterAnimalsWin/Poster"; // + speciesIDs
    private const string PREFIX_POSTER_BACKGROUND = "prefabs/CompleteGameElements/AnimalPhotos/PosterAnimalsWin/PosterBG"; // + genreID + ecosystemID
    public const string MOVIE_TITLE_SRC = "prefabs/CompleteGameElements/AnimalPhotos/PosterTitlesWin/Poster{0}-{1}"; // {0} genre ID, {1} species ID

    private const string POSTER_FONT_SRC_ACTION = "fonts/Souses";
    private const string POSTER_FONT_SRC_COMEDY = "fonts/Strande2";
    private const string POSTER_FONT_SRC_SCARY = "fonts/GhoulFriAOE";

    private const string GENRE_ID_ACTION = "Action";
    private const string GENRE_ID_COMEDY = "Comedy";
    private const string GENRE_ID_SCARY = "Scary";

    /// <summary>
    /// GetApprovalIcon appends Win or Lose and a one-based round number; GetApprovalIconNeutral
    /// appends Empty.
    /// </summary>
    private const string PREFIX_APPROVAL_ICON = "prefabs/CompleteGameElements/AnimalPhotos/CardAnimals/Stars"; // + Win|Lose + [1..3]

    public const string DIRECTOR_SRC_IDLE = "prefabs/MiscArtPieces/CharacterDirectorNormal";
    public const string DIRECTOR_SRC_ROUND_START = "prefabs/MiscArtPieces/CharacterDirectorSuper";
    public const string DIRECTOR_SRC_LEVEL_COMPLETE = "prefabs/MiscArtPieces/CharacterDirectorHappy";

    #region Content Builders

    /* Species */

    public static GameObject GetGameplayActor(string speciesID)
    {
        return InstantiatePrefab(PREFIX_GAMEPLAY_ACTOR + speciesID);
    }

    public static GameObject GetGameplayBackground(string environmentID)
    {
        return InstantiatePrefab(PREFIX_GAMEPLAY_BACKGROUND + environmentID);
    }

    public static GameObject GetBioActor(string speciesID)
    {
        return InstantiatePrefab(PREFIX_BIO_ACTOR + speciesID);
    }

    public static GameObject GetBioCloseup(string speciesID)
    {
        return InstantiatePrefab(PREFIX_BIO_CLOSEUP + speciesID);
    }

    /// <summary>
    /// Traits T0 and T1, and any call made without a species, use the shared per-trait prefab.
    /// Every other trait gets a species-specific prefab, so species S with trait T loads
    /// EncyclopediaTraits/S-T.
    /// </summary>
    public static GameObject GetBioTrait(string traitID, string speciesID = null)
    {
        if ((speciesID == null) || (traitID == "T0") || (traitID == "T1"))
        {
            return InstantiatePrefab(PREFIX_BIO_TRAIT + traitID);
        }
        else
        {
            return InstantiatePrefab(string.Format(BIO_TRAIT_SRC, speciesID, traitID));
        }
    }

    public static GameObject GetBioBackground(string environmentID)
    {
        return InstantiatePrefab(PREFIX_BIO_BACKGROUND + environmentID);
    }

    public static GameObject GetPosterActor(string speciesID)
    {
        return InstantiatePrefab(PREFIX_POSTER_ACTOR + speciesID);
    }

    public static GameObject GetPosterBackground(Player.MovieGenre genre, string environmentID)
    {
        // The genre ID comes before the environment ID, so ACTION with environment E loads
        // PosterBGActionE.
        return InstantiatePrefab(PREFIX_POSTER_BACKGROUND + GetGenreID(genre) + environmentID);
    }

    /* Scoring */

    public static GameObject GetApprovalIconNeutral()
    {
        return InstantiatePrefab(PREFIX_APPROVAL_ICON + "Empty");
    }

    public static GameObject GetApprovalIcon(int roundIndex, bool approved)
    {
        // roundIndex is zero-based while the prefab names are one-based: round 0 approved loads
        // StarsWin1, and round 2 rejected loads StarsLose3.
        return InstantiatePrefab(PREFIX_APPROVAL_ICON + (approved ? "Win" : "Lose") + (roundIndex + 1));
    }

    /* Poster */

    public static GameObject GetPosterTitle(string speciesID, Player.MovieGenre genre)
    {
        return InstantiatePrefab(string.Format(MOVIE_TITLE_SRC, GetGenreID(genre), speciesID));
    }

    #endregion

    #region Mounting

    public static void MountActor(GameObject actorMount, string speciesID,
            GameObject backgroundMount = null)
    {
        // Clearing happens before the null check, so passing a null species simply empties the
        // actor mount.
        ClearMount(actorMount);
        if (speciesID == null)
        {
            return;
        }
        // Unity's bool conversion of a GameObject is false both for null and for destroyed
        // objects, so the background is skipped in either case.
        if (backgroundMount)
        {
            GameObject backgroundObj = GetGameplayBackground(GetCardEnvironmentID(speciesID));
            // SetParent with worldPositionStays false keeps the prefab's local position, rotation
            // and scale relative to the new parent.
            backgroundObj.transform.SetParent(backgroundMount.transform, false);
        }
        GameObject mountActor = GetGameplayActor(speciesID);
        mountActor.transform.SetParent(actorMount.transform, false);
        AddDebugLabel(mountActor, speciesID);
    }

    public static void MountPoster(GameObject mount, string speciesID, Player.MovieGenre genre)
    {
        ClearMount(mount);
        if (speciesID == null)
        {
            return;
        }
        // All three pieces are created before any is parented. The SetParent order sets the
        // sibling order, background first and title last, so under a Canvas the title draws on
        // top.
        GameObject posterBackgroundObj = ContentUtils.GetPosterBackground(genre, ContentUtils.GetPosterEnvironmentID(speciesID));
        GameObject mountActor = GetPosterActor(speciesID);
        GameObject posterTitleObj = ContentUtils.GetPosterTitle(speciesID, genre);
        posterBackgroundObj.transform.SetParent(mount.transform, false);
        mountActor.transform.SetParent(mount.transform, false);
        posterTitleObj.transform.SetParent(mount.transform, false);
    }

    public static void MountBioPic(GameObject actorMount, string speciesID,
            GameObject backgroundMount = null)
    {
        ClearMount(actorMount);
        if (speciesID == null)
        {
            return;
        }
        if (backgroundMount)
        {
            // The bio background uses the species' card environment, the same one as the gameplay
            // card, not the poster environment.
            GameObject backgroundObj = GetBioBackground(GetCardEnvironmentID(speciesID));
            backgroundObj.transform.SetParent(backgroundMount.transform, false);
        }
        GameObject mountActor = GetBioActor(speciesID);
        mountActor.transform.SetParent(actorMount.transform, false);
        AddDebugLabel(mountActor, speciesID);
    }

    public static void MountBioCloseup(GameObject mount, string speciesID)
    {
        ClearMount(mount);
        if (speciesID == null)
        {
            return;
        }
        GameObject closeup = GetBioCloseup(speciesID);
        closeup.transform.SetParent(mount.transform, false);
        AddDebugLabel(closeup, speciesID);
    }


    public static void MountTraitPic(GameObject mount, string traitID, string speciesID = null)
    {
        ClearMount(mount);
        if (traitID == null)
        {
            return;
        }
        GameObject traitObj = GetBioTrait(traitID, speciesID);
        traitObj.transform.SetParent(mount.transform, false);
        // The label includes the species only when a species-specific lookup was requested.
        AddDebugLabel(traitObj, (speciesID == null) ? traitID : (speciesID + " " + traitID));
    }

    /* Scoring */

    public static void MountApprovalIconNeutral(GameObject mount)
    {
        // No null check is needed here because the neutral icon path takes no ID.
        ClearMount(mount);
        GameObject icon = GetApprovalIconNeutral();
        icon.transform.SetParent(mount.transform, false);
    }

    public static void MountApprovalIcon(GameObject mount, int roundIndex, bool approved)
    {
        ClearMount(mount);
        GameObject icon = GetApprovalIcon(roundIndex, approved);
        icon.transform.SetParent(mount.transform, false);
    }

    #endregion

    public static string GetGenreID(Player.MovieGenre genre)
    {
        switch (genre)
        {
            case Player.MovieGenre.ACTION: return GENRE_ID_ACTION;
            case Player.MovieGenre.COMEDY: return GENRE_ID_COMEDY;
            case Player.MovieGenre.SCARY: return GENRE_ID_SCARY;
        }
        // Reached for any enum value other than the three handled genres. GetPosterBackground,
        // GetPosterTitle and PrintPoster all pass through here and throw with it.
        throw new UnityException("Invalid genre.");
    }

    public static Font GetPosterTitleFont(Player.MovieGenre genre)
    {
        switch (genre)
        {
            // Each call loads the font through Resources again; nothing is cached here.
            case Player.MovieGenre.ACTION: return Resources.Load<Font>(POSTER_FONT_SRC_ACTION);
            case Player.MovieGenre.COMEDY: return Resources.Load<Font>(POSTER_FONT_SRC_COMEDY);
            case Player.MovieGenre.SCARY: return Resources.Load<Font>(POSTER_FONT_SRC_SCARY);
        }
        throw new UnityException("Invalid genre.");
    }

    public static string GetCardEnvironmentID(string speciesID)
    {
        // Both environment lookups resolve the species through DataManager on every call.
        Species species = DataManager.Instance.GetSpecies(speciesID);
        return species.CardEnvironment;
    }

    public static string GetPosterEnvironmentID(string speciesID)
    {
        Species species = DataManager.Instance.GetSpecies(speciesID);
        return species.PosterEnvironment;
    }

    #region Instantiation

    public static GameObject InstantiatePrefab(string resourcePath)
    {
        try
        {
            // Resources.Load returns null for a missing path. The catch logs the failing path only
            // for a UnityException and rethrows it to the caller.
            return Object.Instantiate(Resources.Load<GameObject>(resourcePath));
        }
        catch (UnityException e)
        {
            Debug.LogError("Failed to instantiate prefab: " + resourcePath);
            throw e;
        }
    }

    #endregion

    #region Mount Utils

    public static GameObject MountPrefab(GameObject mount, string resourcePath)
    {
        return MountObject(mount, InstantiatePrefab(resourcePath));
    }

    /// <summary>
    /// Clears the mount, parents obj with its local transform kept, and returns obj so the caller
    /// can configure it further.
    /// </summary>
    public static GameObject MountObject(GameObject mount, GameObject obj)
    {
        ClearMount(mount);
        obj.transform.SetParent(mount.transform, false);
        return obj;
    }

    public static void ClearMount(GameObject mount)
    {
        // Object.Destroy is deferred until the end of the current frame. The loop therefore counts
        // down from the cached child count, and the children remain reachable through childCount
        // and GetChild until then.
        int count = mount.transform.childCount;
        while (count-- > 0)
        {
            Object.Destroy(mount.transform.GetChild(count).gameObject);
        }
    }

    #endregion

    public static void AddDebugLabel(GameObject obj, string label)
    {
        AddDebugLabel(obj, label, new Vector3());
    }

    public static void AddDebugLabel(GameObject obj, string label, Vector3 position)
    {
    }

    public static T GetRandom<T>(List<T> candidates)
    {
        // Random.Range with int arguments excludes the upper bound, giving 0 to Count - 1. An
        // empty list yields index 0, and the indexer throws.
        return candidates[Random.Range(0, candidates.Count)];
    }

    public static string GetAlphanumericString(string src)
    {
        // Keeps only characters that char.IsLetterOrDigit accepts, so "Red Panda!" becomes
        // "RedPanda"; PrintPoster uses this to build file names.
        return new string(src.Where(c => char.IsLetterOrDigit(c)).ToArray());
    }

    /// <summary>
    /// Projects the four world corners of target through the camera and returns their axis-aligned
    /// bounding box in screen pixels, with the origin at the bottom-left. Corners landing at x 100
    /// and 400 and y 50 and 250 give Rect(100, 50, 300, 200).
    /// </summary>
    public static Rect GetViewRect(Camera view, RectTransform target)
    {
        Vector3[] viewCorners = new Vector3[4];
        target.GetWorldCorners(viewCorners);
        // Starting the minimums at MaxValue and the maximums at MinValue lets the first corner set
        // all four bounds.
        float minX = float.MaxValue;
        float minY = float.MaxValue;
        float maxX = float.MinValue;
        float maxY = float.MinValue;
        for (int i = 0; i < viewCorners.Length; i++)
        {
            Vector3 screenPoint = view.WorldToScreenPoint(viewCorners[i]);
            if (minX > screenPoint.x)
            {
                minX = screenPoint.x;
            }
            if (maxX < screenPoint.x)
            {
                maxX = screenPoint.x;
            }
            if (minY > screenPoint.y)
            {
                minY = screenPoint.y;
            }
            if (maxY < screenPoint.y)
            {
                maxY = screenPoint.y;
            }
        }
        return new Rect(minX, minY, maxX - minX, maxY - minY);
    }

    public static void PrintAward()
    {
        // The texture is loaded immediately, while the print itself waits for the end of the
        // frame.
        Texture2D award = Resources.Load<Texture2D>("textures/FloatingAsset/Award/Award-Certificate");
        DoAtEndOfFrame(() =>
        {
            Printing.PrintTexture(award, "CC_FilmAward.png", PrinterPlugin.PrintScaleMode.PAGE_WIDTH);
        });
    }

    public static void PrintPoster(string speciesID, Player.MovieGenre genre)
    {
        // Build & render poster
        GameObject canvasObj = ContentUtils.InstantiatePrefab("prefabs/CompleteGameElements/ScreenCanvas");
        // Only the root object gets the Printer layer; setting layer does not change the layers of
        // its children.
        canvasObj.layer = LayerMask.NameToLayer("Printer"); // Get one of the print cameras to see this game object for layout
        // MountPoster clears the canvas's existing children first. Because Destroy is deferred,
        // those children are still present when GetChild(0) is read below. Index 0 is therefore
        // the first original child of the canvas prefab, or the poster background if the prefab
        // had no children.
        MountPoster(canvasObj, speciesID, genre);

        // Area to print starts here
        Rect viewRect = ContentUtils.GetViewRect(ScreenManager.Instance.PrinterCamera,
            (RectTransform)canvasObj.transform.GetChild(0));
        Debug.Log("ViewRect: " + viewRect);

        Species species = DataManager.Instance.GetSpecies(speciesID);
        // With species name "Red Panda" and ACTION, the file is CC_Poster_RedPanda_Action.png.
        string filename = "CC_Poster_" + GetAlphanumericString(species.Name) + "_" + GetGenreID(genre) + ".png";
        // The cast truncates, so a 300.7-pixel width becomes 300.
        int width = (int)viewRect.width;
        int height = (int)viewRect.height;
        // Printing waits for the end of the frame so the camera has rendered the newly mounted
        // poster. The canvas is destroyed one frame after the print call.
        DoAtEndOfFrame(() =>
        {
            Printing.PrintCamera(ScreenManager.Instance.PrinterCamera, filename,
                PrinterPlugin.PrintScaleMode.PAGE_HEIGHT, width, height);
        }, () => { Object.Destroy(canvasObj); });
    }

    private static void DoAtEndOfFrame(System.Action callback, System.Action cleanup = null)
    {
        // The coroutine runs on the ScreenManager instance, so it stops if that object is disabled
        // or destroyed before it finishes.
        ScreenManager.Instance.StartCoroutine(EndOfFrameRoutine(callback, cleanup));
    }

    private static IEnumerator EndOfFrameRoutine(System.Action callback, System.Action cleanup)
    {
        // WaitForEndOfFrame resumes after all cameras and GUI have rendered the current frame.
        yield return new WaitForEndOfFrame();
        if (callback != null)
        {
            callback();
        }
        if (cleanup != null)
        {
            // The second wait puts cleanup at the end of the following frame, after the callback
            // has run.
            yield return new WaitForEndOfFrame();
            cleanup();
        }
    }
}
