using ZenmeNia;
using UnityEngine;

using LitJson;

#if ZENMENIA_BILING_STORE && UNITY_ANDROID
using ZenmeNia.StoreLib;
#endif
