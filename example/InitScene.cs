// The Init scene: the objects kept across scene loads, and InitController, which loads the
// catalogues and then the Home scene.
using UnityEngine;

static class InitScene
{
    public static void Build()
    {
        // SuperpoweredSDK keeps its object across loads, so the services beside it stay too.
        global::Build.Obj("SuperpoweredSDK", null,
            typeof(SuperpoweredSDK), typeof(AudioSource), typeof(SongData), typeof(ShopData), typeof(GiftData),
            typeof(FreeItemData), typeof(FileDownloader), typeof(RemoteFilesData), typeof(PlayerData),
            typeof(SoundManager), typeof(AudioPlayer), typeof(FirebaseInit), typeof(TapstreamInit));
        global::Build.Obj("LocalizationManager", null, typeof(LocalizationManager));
        global::Build.Obj("InAppPurchaser", null, typeof(InAppPurchaser));
        global::Build.Obj("AdsManager", null, typeof(AdsManager));
        global::Build.Obj("InitController", null, typeof(InitController));
    }
}
