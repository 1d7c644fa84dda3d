/*
 * Routes the Escape key to registered IBackButtonHandler objects, starting with the most recently
 * added, and stops at the first one that returns true. Handlers register through static methods
 * that use a lazily found scene instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackButtonController : MonoBehaviour
{
    private static BackButtonController _instance;
    private readonly List<IBackButtonHandler> handlers = new List<IBackButtonHandler>();

    public static BackButtonController Instance =>
        _instance != null ? _instance : (_instance = FindObjectOfType<BackButtonController>());

    public static void AddHandler(IBackButtonHandler handler)
    {
        // The Contains check keeps a handler from being listed, and so asked, twice.
        if(!Instance.handlers.Contains(handler))
            Instance.handlers.Add(handler);
    }

    public static void RemoveHandler(IBackButtonHandler handler) => Instance.handlers.Remove(handler);

    private void Update()
    {
        if (!Input.GetKeyDown(KeyCode.Escape))
            return;

        // iterate over the handlers in reverse order, as the new handlers are likely prepended
        for (var i = handlers.Count; i-- > 0;)
        {
            // The first handler to return true consumes the press, and older handlers are not
            // asked.
            if(handlers[i].OnBackButton())
                break;
        }
    }
}

public interface IBackButtonHandler
{
    bool OnBackButton();
}
