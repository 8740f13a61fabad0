/*
 * A popup message's type and its priority, which starts at Default.
 */
using UnityEngine;
using ZenmeNia;

public class GameNewsMessage
{
// Fields
public PopupMessageTypes msgType;
public PopupMessagePriority msgPriority;
// Constructors
public GameNewsMessage()
{
this.msgPriority = PopupMessagePriority.Default;
}
}
