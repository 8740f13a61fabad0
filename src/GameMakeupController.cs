using UnityEngine;
using RenreRia.MakeupSalon;

/// <summary>
/// Paints makeup on the character's face. The face's collider finds the point of the face under a
/// screen point, and the paint kit strokes the current step's brush there, onto the step's canvas
/// layer; the face's material shows the kit's canvas. The eraser rubs out with the step's eraser
/// until the step's own brush is taken up again.
/// </summary>
public class GameMakeupController
{
	// 画布的大小（像素）与脸部材质上显示画布的贴图属性
	private const int CanvasSize = 128;
	private const string CanvasTextureProperty = "_DetailTex3";

	private static GameMakeupController mSharedController;

	private TallenorMakeupPaintKit mMakeupKit;
	private Collider mTargetCollider;
	private MakeupStepData mCurrentStepData;
	private TallenorMakeupBrush mPaintBrush;
	private TallenorMakeupBrush mEraseBrush;

	public static GameMakeupController SharedController
	{
		get
		{
			if (mSharedController == null) {
				mSharedController = new GameMakeupController();
			}
			return mSharedController;
		}
	}

	public TallenorMakeupPaintKit MakeupKit
	{
		get { return mMakeupKit; }
	}

	// 为脸部建立新的画布：其渲染器显示画布，其碰撞体接收笔画
	public void SetMakeupTarget(Transform pTarget)
	{
		mMakeupKit = new TallenorMakeupPaintKit(CanvasSize, CanvasSize);
		mTargetCollider = pTarget.GetComponentInChildren<Collider>();
		pTarget.GetComponentInChildren<SkinnedMeshRenderer>().material.SetTexture(CanvasTextureProperty, mMakeupKit.CanvasTexture);
	}

	public void SetCurrentCanvasLayerId(int pLayerId)
	{
		mMakeupKit.SetCurrentCanvasLayer(pLayerId);
	}

	public void SetMakeupData(MakeupStepData pStepData)
	{
		mCurrentStepData = pStepData;
		mPaintBrush = new TallenorMakeupBrush(pStepData.brushMask);
		mEraseBrush = new TallenorMakeupBrush(pStepData.eraseMask);
		mMakeupKit.SetCurrentCanvasLayer(pStepData.layerId);
		mMakeupKit.CurrentPaintMask = new TallenorMakeupMask(pStepData.canvasMask);
		mMakeupKit.CurrentPattern = new TallenorMakeupPattern(pStepData.patternMask, pStepData.patternFillMode);
		ResetCurrentStepType();
	}

	public void UpdateBrushSize(float pSize)
	{
		mPaintBrush.Size = pSize;
		mEraseBrush.Size = pSize;
	}

	// 橡皮擦代替当前步骤的笔刷
	public void SwitchToEraser()
	{
		mMakeupKit.CurrentBrush = mEraseBrush;
		mMakeupKit.IsEraseMode = true;
	}

	// 回到当前步骤自己的笔刷
	public void ResetCurrentStepType()
	{
		mMakeupKit.CurrentBrush = mPaintBrush;
		mMakeupKit.IsEraseMode = false;
	}

	// 屏幕上的点落在脸上时，在脸上该处落一笔；落在脸上返回true
	public bool ProcessMakeupUpdate(Vector3 pScreenPos)
	{
		if (mMakeupKit == null || mMakeupKit.CurrentBrush == null) {
			return false;
		}
		Camera tCamera = Camera.main;
		RaycastHit tHit;
		if (mTargetCollider.Raycast(tCamera.ScreenPointToRay(pScreenPos), out tHit, tCamera.farClipPlane)) {
			mMakeupKit.Paint(tHit.textureCoord);
			return true;
		}
		return false;
	}

	// 放下当前步骤，画过的留在画布上；橡皮擦留着，换分类后仍可擦当前图层
	public void ClearMakeupData()
	{
		mCurrentStepData = null;
		mPaintBrush = null;
		if (mMakeupKit != null) {
			mMakeupKit.CurrentPaintMask = null;
			mMakeupKit.CurrentPattern = null;
			ResetCurrentStepType();
		}
	}

	// 放下当前步骤并释放其贴图
	public void CleanAssets()
	{
		if (mCurrentStepData != null) {
			Resources.UnloadAsset(mCurrentStepData.brushMask);
			Resources.UnloadAsset(mCurrentStepData.eraseMask);
			Resources.UnloadAsset(mCurrentStepData.canvasMask);
		}
		ClearMakeupData();
	}
}
