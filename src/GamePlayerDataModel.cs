using System.Collections.Generic;
using UnityEngine;

public class GamePlayerDataModel
{
public Color skinColor;

public string playerName;

/// <summary>
/// The face values come in opposing pairs, such as lianda and lianxiao, and each pair moves one
/// feature in two directions.
/// </summary>
public float lianda;               //脸大    对应高宽
public float lianxiao;             //脸型    对应左右
public float yanshang;             //眼睑上  眼睛上下
public float yanxia;               //眼睑下  眼睛上下
public float yankuan;              //眼宽 	  眼睛左右
public float yanzhai;              //眼窄	  眼睛左右
public float bizishang;            //鼻子上扬 ye
public float bizixia;              //鼻子下垂 ye
public float bizikuan;             //鼻子宽  鼻子宽
public float bizizhai;             //鼻子窄  鼻子窄
public float bizigao;              //鼻高    鼻高
public float bizidi;               //鼻低    鼻低
public float zuibahou;             //嘴巴后收 嘴巴上下
public float zuibabao;             //嘴巴包上 嘴巴上下
public float zuibakuan;            //嘴巴宽 
public float zuibazhai;            //嘴巴窄
public float xiabachang;           //下巴长  有点下移    下巴
public float xiabaduan;            //下巴短  有点上移    下巴

/// <summary>
/// This is keyed by string and stays null until assigned.
/// </summary>
public Dictionary<string,string> designDresses;
}
