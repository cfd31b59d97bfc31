/*
 * Empty base for event exchange controllers; Initialize and Create do nothing unless overridden.
 */
using UnityEngine;
using Scenes.EventShop;
using Event.Top;
using Event.Exchange;
using Event;

public class EventExchangeBase : APIGenericController
{
	private void Awake()
	{ }

	public virtual void Initialize() {}
	public virtual void Create() {}
}
