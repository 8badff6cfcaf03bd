/*
 * Gives static access to game assets: one component pool per prefab under PrefabRoot, a shared
 * SoundPlayer for audio clips, and loaders for character animation controllers, icons and a few
 * lazily cached assets. Callers pair each Request with its matching Release. For stage renderers,
 * chapter entries and level entries, the release method calls the object's OnRelease before
 * returning it to its pool. The other release methods pass objects straight to their pools without
 * calling OnRelease.
 */
using UnityEngine;
using Unity.XAssets;
using XAudios;
using MS.CommonUtils;

public class ResManager
{
    /// <summary>
    /// Project-relative root that every pool path and LoadInstantiatePrefab build on.
    /// </summary>
    public const string PrefabRoot = "Assets/Game/Arts/Prefabs";
    /// <summary>
    /// The pools are static fields, so they are built during ResManager's static initialization and
    /// shared by all callers; each one is tied to one prefab path.
    /// </summary>
    private static ComponentAssetsPool<StageRenderer> _stageRenderPool = new ComponentAssetsPool<StageRenderer>(PrefabRoot + "/StageRenderer.prefab");
    private static ComponentAssetsPool<Box> _boxPool = new ComponentAssetsPool<Box>(PrefabRoot + "/Box.prefab");
    private static ComponentAssetsPool<SpriteRenderer> _groundPool = new ComponentAssetsPool<SpriteRenderer>(PrefabRoot + "/Ground.prefab");
    private static ComponentAssetsPool<Wall> _wallPool = new ComponentAssetsPool<Wall>(PrefabRoot + "/Wall.prefab");
    private static ComponentAssetsPool<Man> _manPool = new ComponentAssetsPool<Man>(PrefabRoot + "/Man.prefab");
    private static ComponentAssetsPool<SpriteRenderer> _destPointsPool = new ComponentAssetsPool<SpriteRenderer>(PrefabRoot + "/DestPoint.prefab");
    private static ComponentAssetsPool<ChapterEntry> _chapterEntrysPool = new ComponentAssetsPool<ChapterEntry>(PrefabRoot + "/ChapterEntry.prefab");
    private static ComponentAssetsPool<LevelEntry> _levelEntriesPool = new ComponentAssetsPool<LevelEntry>(PrefabRoot + "/LevelEntry.prefab");
    private static ComponentAssetsPool<ChapterPath> _chapterPathPool = new ComponentAssetsPool<ChapterPath>(PrefabRoot + "/ChapterPath.prefab");
    private static ComponentAssetsPool<PuzzleView> _puzzlePool = new ComponentAssetsPool<PuzzleView>(PrefabRoot + "/Puzzle.prefab");
    private static ComponentAssetsPool<DropItem> _dropItemPool = new ComponentAssetsPool<DropItem>(PrefabRoot + "/DropItem.prefab");
    private static ComponentAssetsPool<RectTransform> _stickerNewPool = new ComponentAssetsPool<RectTransform>(PrefabRoot + "/StickerNew.prefab");
    private static ComponentAssetsPool<Transform> _footMarkPool = new ComponentAssetsPool<Transform>(PrefabRoot + "/FootMark.prefab");

    /// <summary>
    /// Configured with the audio folder as rootPath and XAssets.Load&lt;AudioClip&gt; as the
    /// loader; callers such as Box and Man pass file names like "push_box.mp3" plus an optional
    /// channel.
    /// </summary>
    public static readonly SoundPlayer soundPlayer = new SoundPlayer(new SoundPlayerConfig()
    {
        rootPath = "Assets/Game/Audios",
        loader = XAssets.Load<AudioClip>
    });

    public static Box RequestBox()
    {
        return _boxPool.Request();
    }

    public static void ReleaseBox(Box box)
    {
        _boxPool.Release(box);
    }

    public static StageRenderer RequestStage()
    {
        return _stageRenderPool.Request();
    }

    public static void ReleaseStage(StageRenderer stage)
    {
        // OnRelease runs before the pool takes the object back, so its cleanup finishes while the
        // object is still held by the caller.
        stage.OnRelease();
        _stageRenderPool.Release(stage);
    }

    public static SpriteRenderer RequestGround()
    {
        return _groundPool.Request();
    }

    public static void ReleaseGround(SpriteRenderer ground)
    {
        _groundPool.Release(ground);
    }

    public static Wall RequestWall()
    {
        return _wallPool.Request();
    }

    public static void ReleaseWall(Wall wall)
    {
        _wallPool.Release(wall);
    }

    public static Man RequestMan()
    {
        return _manPool.Request();
    }

    public static void ReleaseMan(Man man)
    {
        _manPool.Release(man);
    }

    public static SpriteRenderer RequestDestPoint()
    {
        return _destPointsPool.Request();
    }

    public static void ReleaseDestPoint(SpriteRenderer destPoint)
    {
        _destPointsPool.Release(destPoint);
    }

    public static ChapterEntry RequestChapterEntry()
    {
        return _chapterEntrysPool.Request();
    }

    public static void ReleaseChapterEntry(ChapterEntry entry)
    {
        entry.OnRelease();
        _chapterEntrysPool.Release(entry);
    }

    public static LevelEntry RequestLevelEntry()
    {
        return _levelEntriesPool.Request();
    }

    /// <summary>
    /// The name is the plain Release rather than a type-specific one; overload resolution picks it
    /// for LevelEntry arguments.
    /// </summary>
    public static void Release(LevelEntry entry)
    {
        entry.OnRelease();
        _levelEntriesPool.Release(entry);
    }

    public static ChapterPath RequestChapterPath()
    {
        return _chapterPathPool.Request();
    }

    public static void ReleaseChapterPath(ChapterPath path)
    {
        _chapterPathPool.Release(path);
    }

    public static RuntimeAnimatorController LoadCharacterAnimationController(string charaName)
    {
        // Each character has its own folder: charaName "A" resolves to
        // Characters/A/AnimationController.controller.
        var path = $"Assets/Game/Arts/Images/Characters/{charaName}/AnimationController.controller";
        var controller = XAssets.Load<RuntimeAnimatorController>(path);
        // A missing asset is logged but null is still returned, so Man.SetModel would then assign
        // a null controller.
        if (!controller)
        {
            Debug.LogError($"Can not find RuntimeAnimatorController at:{path}");
        }
        return controller;
    }

    public static Sprite LoadCharacterIcon(string charaName)
    {
        // The first frame of the character's downward-facing images serves as its icon.
        return XAssets.Load<Sprite>($"Assets/Game/Arts/Images/Characters/{charaName}/down/down1.png");
    }

    public static PuzzleView RequestPuzzle()
    {
        return _puzzlePool.Request();
    }

    public static void ReleasePuzzle(PuzzleView puzzle)
    {
        _puzzlePool.Release(puzzle);
    }

    public static DropItem RequestDropItem()
    {
        return _dropItemPool.Request();
    }

    public static void ReleaseDropItem(DropItem item)
    {
        _dropItemPool.Release(item);
    }

    public static RectTransform RequestStickerNew()
    {
        return _stickerNewPool.Request();
    }

    public static void ReleaseStickerNew(RectTransform rect)
    {
        _stickerNewPool.Release(rect);
    }

    public static Transform RequestFootMark()
    {
        return _footMarkPool.Request();
    }

    public static void ReleaseFootMark(Transform footMark)
    {
        _footMarkPool.Release(footMark);
    }

    private static Sprite _cameraEye;
    public static Sprite iconCameraEye
    {
        get
        {
            // The asset is loaded on first access; if it is missing or destroyed, the Unity null
            // check fails and the load is tried again on the next access.
            if (_cameraEye != null)
            {
                return _cameraEye;
            }
            _cameraEye = XAssets.Load<Sprite>("Assets/Game/Arts/Images/UI/Common/CamEye.png");
            return _cameraEye;
        }
    }

    private static Material _materialSpriteMasked;
    public static Material materialSpriteMasked
    {
        get
        {
            if (_materialSpriteMasked == null)
            {
                // Loaded through Resources from a Resources folder rather than through XAssets
                // like the other loaders here.
                _materialSpriteMasked = Resources.Load<Material>("Sprites-Masked");
            }
            return _materialSpriteMasked;
        }
    }

    public static GameObject LoadInstantiatePrefab(string name)
    {
        // Loads the prefab at PrefabRoot plus name and returns a fresh instance on each call;
        // these instances are not pooled, and no Release method here takes them back.
        return GameObject.Instantiate(XAssets.Load<GameObject>(PrefabRoot + "/" + name));
    }
}
