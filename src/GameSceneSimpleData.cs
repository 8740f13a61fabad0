using ZenmeNia;
using UnityEngine;
