/*
 * Base for shop panels; each virtual hook stays empty until a subclass overrides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopPanel : MonoBehaviour
{
	protected bool initialized;

	public virtual void Initialize()
	{
	}

	public virtual void OnOpen()
	{
	}

	public virtual void OnClose()
	{
	}

	public virtual void Select(int index)
	{
	}
}
