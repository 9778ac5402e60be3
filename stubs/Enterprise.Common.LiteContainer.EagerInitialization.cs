// Stand-in for the product's lite container library, eager initialization (namespace Enterprise.Common.LiteContainer.EagerInitialization): a small replacement written for this layer, not the product's code.
using System;
using System.Collections.Generic;

namespace Enterprise.Common.LiteContainer.EagerInitialization
{
    public interface IEagerObjectsInitializer
    {
        void Add(Action initialize);
    }

    public class EagerObjectsInitializer : IEagerObjectsInitializer
    {
        private readonly List<Action> _actions = new List<Action>();

        public void Add(Action initialize)
        {
            _actions.Add(initialize);
        }

        public void Initialize()
        {
            for (int i = 0; i < _actions.Count; i++)
            {
                _actions[i]();
            }
        }
    }
}
