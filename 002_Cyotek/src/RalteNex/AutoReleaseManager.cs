/*
 * Collects the pooled objects handed to Register and, at the manager's next Update, calls Release
 * on each in order and empties the list. Nulls are skipped, and an object registered twice is
 * released twice.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalteNex
{
    public class AutoReleaseManager : AutoSingletonBehaviour<AutoReleaseManager>
    {
        List<IPooledObject> _list;

        public override void DoAwake()
        {
            base.DoAwake();
        }

        public void Register(IPooledObject obj)
        {
            if (obj == null)
                return;
            if(_list == null)
                _list = new List<IPooledObject>(20);

            _list.Add(obj);
        }

        void Update()
        {
            if (_list == null)
                return;
            for (int i = 0; i < _list.Count; i++)
            {
                _list[i].Release();
            }
            _list.Clear();
        }
    }
}
