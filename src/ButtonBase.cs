/*
 * Dispatches UI pointer and drag events to callbacks held in two parallel lists, where callback[i]
 * belongs to triggerType[i]. Each handler scans every entry and fires all callbacks whose type
 * matches the event, in list order, skipping null ones. Subclasses can override any handler, and
 * ClearAllCallback empties both lists together.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class ButtonBase : MHUIElement, IPointerClickHandler, IBeginDragHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler
{
    public List<SimpleCallback> callback = new List<SimpleCallback>();
    /// <summary>
    /// Must not be longer than callback, because a matching index past the end of callback throws
    /// an out-of-range exception.
    /// </summary>
    public List<EventTriggerType> triggerType = new List<EventTriggerType>();

    /// <summary>
    /// A type listed twice fires twice per event; for example, [PointerClick, PointerUp,
    /// PointerClick] fires entries 0 and 2 on a click.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        for (int i = 0; i < triggerType.Count; i++)
        {
            if (triggerType[i] == EventTriggerType.PointerClick)
            {
                if (callback[i] != null)
                {
                    callback[i].SendCallback();
                }
            }
        }
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        for (int i = 0; i < triggerType.Count; i++)
        {
            if (triggerType[i] == EventTriggerType.PointerDown)
            {
                if (callback[i] != null)
                {
                    callback[i].SendCallback();
                }
            }
        }
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        for (int i = 0; i < triggerType.Count; i++)
        {
            if (triggerType[i] == EventTriggerType.PointerUp)
            {
                if (callback[i] != null)
                {
                    callback[i].SendCallback();
                }
            }
        }
    }

    /// <summary>
    /// Only the start of a drag is dispatched here; drag and end-drag events are not handled.
    /// </summary>
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        for (int i = 0; i < triggerType.Count; i++)
        {
            if (triggerType[i] == EventTriggerType.BeginDrag)
            {
                if (callback[i] != null)
                {
                    callback[i].SendCallback();
                }
            }
        }
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        for (int i = 0; i < triggerType.Count; i++)
        {
            if (triggerType[i] == EventTriggerType.PointerEnter)
            {
                if (callback[i] != null)
                {
                    callback[i].SendCallback();
                }
            }
        }
    }

    public virtual void ClearAllCallback()
    {
        // Both lists are cleared together so their indices stay paired.
        callback.Clear();
        triggerType.Clear();
    }
}
