/*
 * Holds screen transitions while it walks its priority list of controllers, showing the first one
 * whose ShouldShow is true and waiting for its Completed event. When a non-exclusive controller
 * completes, the walk resumes from the next entry; when an exclusive one completes, blocking ends
 * at once. It registers with the ScreenTransition for the Pre and In phases on Awake, and the
 * transition reads FinishedBlocking.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MotdMediator : MonoBehaviour, ITransitionBlocker
{
    [SerializeField]
    private MotdController[] _priority;
    [SerializeField]
    private ScreenTransition _screenTransition;

    private bool _blocking;
    private IEnumerator<MotdController> _currentEnumeration;

    public bool FinishedBlocking
    {
        get
        {
            return !_blocking;
        }
    }

    public void BeginBlocking()
    {
        // Each BeginBlocking restarts from the highest-priority entry.
        _currentEnumeration = ((IEnumerable<MotdController>)_priority).GetEnumerator();
        ShowNext();
    }

    private void ShowNext()
    {
        while (_currentEnumeration.MoveNext())
        {
            if (_currentEnumeration.Current.ShouldShow())
            {
                _blocking = true;
                // The handler is removed in OnMotdCompleted, so a controller that raises Completed
                // twice advances the list only once.
                _currentEnumeration.Current.Completed += OnMotdCompleted;
                _currentEnumeration.Current.Show();
                return;
            }
        }

        // Reached when the list is exhausted, including an empty list, so blocking ends without
        // anything being shown.
        _blocking = false;
    }

    private void OnMotdCompleted(object sender, EventArgs e)
    {
        var motd = sender as MotdController;
        if (motd != null)
        {
            motd.Completed -= OnMotdCompleted;

            if (motd.Exclusive)
            {
                _blocking = false;
            }
            else
            {
                ShowNext();
            }
        }
    }

    private void Awake()
    {
        if (_screenTransition != null)
        {
            _screenTransition.RegisterTransitionBlocker(this, ScreenTransition.BlockerPhase.Pre | ScreenTransition.BlockerPhase.In, "Any");
        }
    }

    private void OnDestroy()
    {
        if (_screenTransition != null)
        {
            _screenTransition.UnregisterTransitionBlocker(this, ScreenTransition.BlockerPhase.Pre | ScreenTransition.BlockerPhase.In, "Any");
        }
    }
}
