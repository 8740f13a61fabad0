/*
 * Store product contents, each pairing IsObtained, which reports whether the player already has
 * the content, with Obtain, which grants it. All contents except the dress pack read and write
 * flags through GameData.SharedData. The dress pack content asks TallenorDressAssetManager
 * instead, and it is the only one that passes pIsPurchasedNew on.
 */
using ZenmeNia;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;

public class GameStoreProductItemContentDressModelPackData : TallenorStoreProductItemContentBaseData
{
private string[] mModelPacks;

public GameStoreProductItemContentDressModelPackData(params string[] pModelPacks) : base()
{
mModelPacks = pModelPacks;
}

public override bool IsObtained()
{
// Obtained only when no listed pack is locked; a null pack list counts as obtained.
if (mModelPacks != null)
{
TallenorDressAssetManager dressAssetManager = TallenorDressAssetManager.SharedManager;
foreach (string modelPack in mModelPacks)
{
if (dressAssetManager.DressModelPackIsLocked(modelPack))
{
return false;
}
}
}

return true;
}

public override void Obtain(bool pIsPurchasedNew)
{
TallenorDressAssetManager.SharedManager.UnlockDressModelPack(mModelPacks, pIsPurchasedNew);
}
}

public class GameStoreProductItemContentInvitationLimitationData : TallenorStoreProductItemContentBaseData
{
public GameStoreProductItemContentInvitationLimitationData() : base()
{

}

/// <summary>
/// While this flag is set, GameData lets the dance scene open whatever the remaining times and
/// wait.
/// </summary>
public override bool IsObtained()
{
return GameData.SharedData.InvitationTimesLimitationIsReleased;
}

public override void Obtain(bool pIsPurchasedNew)
{
GameData.SharedData.InvitationReleaseRemainingTimesLimitation();
}
}

public class GameStoreProductItemContentSceneLimitationData : TallenorStoreProductItemContentBaseData
{
private GameSceneId[] mSceneIds;

public GameStoreProductItemContentSceneLimitationData(params GameSceneId[] sceneIds) : base()
{
mSceneIds = sceneIds;
}

public override bool IsObtained()
{
// Obtained only when every listed scene is released; a null list counts as obtained.
if (mSceneIds != null)
{
foreach (GameSceneId sceneId in mSceneIds)
{
if (!GameData.SharedData.IsSceneReleasedAllowEnter(sceneId))
{
return false;
}
}
}

return true;
}

public override void Obtain(bool pIsPurchasedNew)
{
// Passes true, so PlayerPrefs are saved at once; the other flag setters here only set the value.
GameData.SharedData.ReleaseSceneAllowEnter(mSceneIds, true);
}
}

public class GameStoreProductItemContentRemoveAdsData : TallenorStoreProductItemContentBaseData
{
public GameStoreProductItemContentRemoveAdsData() : base()
{

}

public override bool IsObtained()
{
return GameData.SharedData.AdsIsRemoved;
}

public override void Obtain(bool pIsPurchasedNew)
{
GameData.SharedData.RemoveAds();
}
}

public class GameStoreProductItemContentPetsData : TallenorStoreProductItemContentBaseData
{
public GameStoreProductItemContentPetsData() : base()
{

}

public override bool IsObtained()
{
return GameData.SharedData.PetsIsUnlock;
}

public override void Obtain(bool pIsPurchasedNew)
{
GameData.SharedData.UnlockPets();
}
}

public class GameStoreProductItemContentColorButtonLimitData : TallenorStoreProductItemContentBaseData
{
public GameStoreProductItemContentColorButtonLimitData() : base()
{

}

public override bool IsObtained()
{
return GameData.SharedData.ColorButtonLockRemoved;
}

public override void Obtain(bool pIsPurchasedNew)
{
GameData.SharedData.RemoveColorButtonLock();
}
}
