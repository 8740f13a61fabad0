/*
 * Reads spa prop settings from the SpaPropConfigs XML resource into category and item models, and
 * prepares each item's brush, mask and fill pattern for painting. SpaPropManager loads everything
 * in its constructor through SpaPropModelKit, which turns attributes into typed values with
 * defaults for missing ones. An item needs InitPaintKitDates before InitPaintKit, and
 * DestoryPaintKit releases what those two set up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using ZenmeNia;
using RenreRia.MakeupSalon;


public enum OperateMode{
none=0,
add=1,
update=2,
delete=3
}

public enum AtlasType{
None = 0,
Ui = 1,
Prop = 2
}

public class SpaPropManager
{
private List<SpaCategoryPropModel> mSpaCategoryPropModels;

public SpaPropManager()
{
mSpaCategoryPropModels = new List<SpaCategoryPropModel>();
LoadSpaRootPropInfoDataFromXmlFile(ConfigFilePath);

}
private static string ConfigFilePath = "SpaPropConfigs";

private void LoadSpaRootPropInfoDataFromXmlFile(string pPath)
{
string tStringBuf = Resources.Load(pPath).ToString();
XmlDocument doc = new XmlDocument();
doc.XmlResolver = null;
doc.LoadXml(tStringBuf);

if(doc==null)
{
Debug.LogError("doc is null.");
return;
}

XmlElement tXmlRootElement = null;
tXmlRootElement = doc.DocumentElement;

XmlNode tCatoryPropNode = null;
// This is an absolute path, so the document's root element must itself be named categorys.
tCatoryPropNode = tXmlRootElement.SelectSingleNode("/categorys");

SpaPropModelKit.LoadSpaCategoryPropInfoDataFromXmlFile(mSpaCategoryPropModels, tCatoryPropNode);

}

public List<SpaCategoryPropModel> SpaCategoryPropModels()
{
return mSpaCategoryPropModels;
}

/// <summary>
/// Returns the item count of the first category with this exact name, or 0 when none matches.
/// </summary>
public int CategoryItemNum(string pCategoty)
{
int itemNum=0;
foreach(SpaCategoryPropModel categoryModel in mSpaCategoryPropModels)
{
if(categoryModel.category==pCategoty)
{
itemNum=categoryModel.mItems.Count;
return itemNum;
}
}

return itemNum;
}
}


public class SpaCategoryPropModel
{
public string category;
public int layer;
public int texLayer;
public string initPaint;
public List<SpaItemPropModel> mItems;

public SpaCategoryPropModel()
{
mItems = new List<SpaItemPropModel>();
}

public List<SpaItemPropModel> Items
{
get{return mItems;}
}
}

public class SpaItemPropModel
{
public string name;
public OperateMode operateMode;
public float brushSize;
public string paintMask;
public bool erase;
/// <summary>
/// Points back to the owning category; the loader sets it.
/// </summary>
public SpaCategoryPropModel mSpaCategoryPropModel;
public string textureUI;
public string textureProp;
public Vector3 texturePos;
public Vector3 resPointPos;
public string voice;
public TallenorMakeupPaintKit PaintKit;
public GameObject mInstance;
public int layer;
public int texLayer;
public TallenorMakeupPattern.FillMode mFillMode;
public TallenorMakeupBrush mTallenorMakeupBrush;
public TallenorMakeupMask  mTallenorMakeupMask;
public TallenorMakeupPattern mTallenorMakeupPattern;
/// <summary>
/// Makes InitPaintKitDates load textures only once, until DestoryPaintKit clears it.
/// </summary>
private bool hasInitPaintKitData;


public SpaItemPropModel()
{
mInstance = null;
mSpaCategoryPropModel = null;
PaintKit = null;
hasInitPaintKitData = false;
}

public GameObject Instance
{
get{return mInstance;}
set{mInstance = value;}
}

public void InitPaintKitDates()
{
// Items built by the loader never have a null mask path, because StringNodeValue gives an empty
// string for a missing attribute.
if(paintMask == null)
{
return;
}

if(hasInitPaintKitData)
{
return;
}
Texture2D paintMaskTexture    = Resources.Load(paintMask) as Texture2D;
// Each item makes its own brush from the brush/brush texture; the mask texture feeds both the
// paint mask and the fill pattern.
mTallenorMakeupBrush = new TallenorMakeupBrush(Resources.Load("brush/brush") as Texture2D);
mTallenorMakeupMask  = new TallenorMakeupMask(paintMaskTexture);
mTallenorMakeupPattern = new TallenorMakeupPattern(paintMaskTexture,mFillMode);

hasInitPaintKitData = true;
}

/// <summary>
/// InitPaintKitDates must run first, because the brush size reads mTallenorMakeupBrush.MaskWidth.
/// </summary>
public void InitPaintKit(TallenorMakeupPaintKit pPaintKit)
{
if(pPaintKit!=null)
{

pPaintKit.SetCurrentCanvasLayer(layer);
pPaintKit.CurrentBrush  = mTallenorMakeupBrush;
// Brush size scales the mask width: a width of 64 with brushsize 0.5 gives 32.
pPaintKit.CurrentBrush.Size = mTallenorMakeupBrush.MaskWidth*brushSize;
pPaintKit.CurrentPaintMask = mTallenorMakeupMask;
pPaintKit.CurrentPattern = mTallenorMakeupPattern; 
pPaintKit.IsEraseMode   = erase;
// The kit is kept so that DestoryPaintKit has something to release; a null argument changes
// nothing.
PaintKit =  pPaintKit;
}
}

public void DestoryPaintKit()
{
// Runs only when a kit was attached; clearing the flag lets the next InitPaintKitDates load the
// textures again.
if(PaintKit != null)
{
PaintKit = null;
mTallenorMakeupBrush = null;
mTallenorMakeupMask = null;
mTallenorMakeupPattern = null;
hasInitPaintKitData = false;
// Unloads assets that nothing references any more, then forces a garbage collection.
Resources.UnloadUnusedAssets();
GC.Collect();
}
}
}

public static class SpaPropModelKit
{
public static string StringNodeValue(XmlNode pNode, string pAttribute)
{
return pNode.Attributes[pAttribute] == null ? string.Empty : pNode.Attributes[pAttribute].Value;
}

public static int IntNodeValue(XmlNode pNode, string pAttribute)
{
// A missing attribute gives 0; Convert.ToInt32 uses the current culture and throws on text that is
// not a whole number.
return pNode.Attributes[pAttribute] != null ? Convert.ToInt32(pNode.Attributes[pAttribute].Value) : 0;
}

public static float FloatNodeValue(XmlNode pNode, string pAttribute)
{
// Uses the invariant culture, so 0.5 parses the same on any device locale.
return pNode.Attributes[pAttribute] != null ? Convert.ToSingle(pNode.Attributes[pAttribute].Value, CultureInfo.InvariantCulture) : 0f;
}

public static bool BoolNodeValue(XmlNode pNode, string pAttribute)
{

if(pNode.Attributes[pAttribute] == null)
{
return false;
}

// Only the exact lowercase true gives true; True, 1 or any other text gives false.
if(pNode.Attributes[pAttribute].Value == "true")
{
return true;
}
if(pNode.Attributes[pAttribute].Value == "false")
{
return false;
}
else
{
return false;
}

}

public static OperateMode OperateModeNodeValue(XmlNode pNode, string pAttribute)
{
if(pNode.Attributes[pAttribute] == null)
{
return OperateMode.none;
}

// Matching is case-sensitive, and unknown values give none.
if(pNode.Attributes[pAttribute].Value == "add")
{
return OperateMode.add;
}
else if(pNode.Attributes[pAttribute].Value == "update")
{
return OperateMode.update;
}
else if(pNode.Attributes[pAttribute].Value == "delete")
{
return OperateMode.delete;
}
else
{
return  OperateMode.none;
}
}

public static AtlasType AtlasTypeNodeValue(XmlNode pNode, string pAttribute)
{
if(pNode.Attributes[pAttribute] == null)
{
return AtlasType.None;
}

// Matching is case-sensitive, with uppercase UI and capitalised Prop.
if(pNode.Attributes[pAttribute].Value == "UI")
{
return AtlasType.Ui;
}
else if(pNode.Attributes[pAttribute].Value == "Prop")
{
return AtlasType.Prop;
}
else
{
return  AtlasType.None;
}
}
public static Vector3 Vector3NodeValue(XmlNode pNode, string pAttribute)
{
Vector3 pos = Vector3.zero;
if(pNode.Attributes[pAttribute] == null)
{
return pos;
}
string posStrings = pNode.Attributes[pAttribute].Value;
if(posStrings != null)
{

// Splits x,y,z on commas and drops empty pieces, so 0.5,1,,0 gives (0.5, 1, 0); fewer than three
// pieces makes the indexing below throw.
string[] axisValues = (posStrings).Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);

pos.x = float.Parse(axisValues[0], CultureInfo.InvariantCulture);
pos.y = float.Parse(axisValues[1], CultureInfo.InvariantCulture);
pos.z = float.Parse(axisValues[2], CultureInfo.InvariantCulture);

return pos;
}
else
{
return pos;
}
}

public static TallenorMakeupPattern.FillMode FillModeNodeValue(XmlNode pNode,string pAttribute)
{
if(pNode.Attributes[pAttribute] == null)
{
return TallenorMakeupPattern.FillMode.CanvasArea;
}
else
{
// The value is lowercased first, so BrushArea and brusharea both match; missing or unknown values
// fall back to CanvasArea.
switch(pNode.Attributes[pAttribute].Value.ToLower())
{
case "canvasarea":
return TallenorMakeupPattern.FillMode.CanvasArea;
case "brusharea":
return TallenorMakeupPattern.FillMode.BrushArea;
default:
return TallenorMakeupPattern.FillMode.CanvasArea;
}
}
}

public static void LoadSpaItemPropInfoDataFromXmlFile(SpaCategoryPropModel pSCPM, XmlNode pNode)
{
XmlNodeList tXmlNodeList = pNode.SelectNodes("item");

foreach(XmlNode tXmlNode in tXmlNodeList)
{
SpaItemPropModel tItemModel = new SpaItemPropModel();

tItemModel.name = StringNodeValue(tXmlNode, "name");
tItemModel.operateMode = OperateModeNodeValue(tXmlNode, "operateMode");
tItemModel.brushSize = FloatNodeValue(tXmlNode, "brushsize");
tItemModel.paintMask = StringNodeValue(tXmlNode, "maskpath");
// Erase mode follows the operation: only an operateMode of delete erases.
tItemModel.erase = OperateModeNodeValue(tXmlNode, "operateMode")==OperateMode.delete;
tItemModel.textureUI = StringNodeValue(tXmlNode, "uiname");
tItemModel.textureProp  = StringNodeValue(tXmlNode, "propname");
tItemModel.texturePos  = Vector3NodeValue(tXmlNode, "proppos");
tItemModel.resPointPos = Vector3NodeValue(tXmlNode, "pointpos");
tItemModel.voice = StringNodeValue(tXmlNode, "voice");
// Items read their own layer and tex_layer attributes, not their category's.
tItemModel.layer = IntNodeValue(tXmlNode, "layer");
tItemModel.texLayer = IntNodeValue(tXmlNode, "tex_layer");
tItemModel.mFillMode = FillModeNodeValue(tXmlNode,"fillMode");

tItemModel.mSpaCategoryPropModel = pSCPM;
pSCPM.mItems.Add(tItemModel);
}
}

public static void LoadSpaCategoryPropInfoDataFromXmlFile(List<SpaCategoryPropModel> pListSCPM, XmlNode pNode)
{
XmlNodeList tXmlNodeList = null;
tXmlNodeList = pNode.SelectNodes("category");

foreach(XmlNode tXmlNode in tXmlNodeList)
{
SpaCategoryPropModel tCategoryModel = new SpaCategoryPropModel();

tCategoryModel.category = StringNodeValue(tXmlNode, "name");
tCategoryModel.layer = IntNodeValue(tXmlNode, "layer");
tCategoryModel.texLayer = IntNodeValue(tXmlNode, "tex_layer");
tCategoryModel.initPaint = StringNodeValue(tXmlNode, "initPaint");
LoadSpaItemPropInfoDataFromXmlFile(tCategoryModel, tXmlNode);

// Categories are appended to the caller's list in file order.
pListSCPM.Add(tCategoryModel);
}
}
}
