/*
 * Plain data holders with public fields: an icon's color name with its texture and color, an icon
 * name with arrays of color and lock strings, and a groom's prefab, skin color, tag and name.
 */
using UnityEngine;

public class IconColorMappingIconTexture
{
public string iconColorName;
public string iconTexture;
public Color iconColor;
}

public class IconColorBtnsDataModel
{
public string iconName;
public string []iconColors;
public string []iconLocks;
}

public class GroomData
{
public string groomPerfab;		//动用prefab
public Color groomSkinColor;	//新郎肤色
public string groomObjectTag;	//新郎头发等的tag，用来索引新郎对象
public string name;				//新郎prefab的名称，用来适配新郎本体prefab
}
