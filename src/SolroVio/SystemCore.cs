/*
 * Keeps one game system and one screen per type, each built and initialized when added. Systems
 * that also implement IUpdatable are ticked by SystemUpdate in the order they were added. Screens
 * are never placed in that list, so SystemUpdate does not tick them. Adding a type that is already
 * present returns null (default for a screen) and keeps the first instance. RemoveAllSystem and
 * RemoveAllUI release every entry and empty the registry, so a later add of the same type builds a
 * fresh instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// The café's registry of game systems and screens, one of each type.
    /// </summary>
    public sealed class SystemCore
    {
        private Dictionary<Type, IGameSystem> systemDic;
        private Dictionary<Type, IUserInterface> uiDic;
        /// <summary>
        /// Holds the systems from systemDic that implement IUpdatable, in add order.
        /// </summary>
        private List<IUpdatable> updatableList;

        public SystemCore()
        {
            systemDic = new Dictionary<Type, IGameSystem>();
            uiDic = new Dictionary<Type, IUserInterface>();
            updatableList = new List<IUpdatable>();
        }

        public T AddSystem<T>() where T : class, IGameSystem, new()
        {
            // A duplicate add returns null and builds nothing, so the caller gets no second
            // instance.
            if (systemDic.ContainsKey(typeof(T)))
            {
                return null;
            }
            T system = new T();
            // Initialize runs before registration, so a system whose Initialize throws is never
            // registered.
            system.Initialize();
            // new T() gives exactly type T, so GetType() here is the same key that GetSystem later
            // looks up with typeof(T).
            systemDic.Add(system.GetType(), system);

            if (system is IUpdatable)
            {
                updatableList.Add(system as IUpdatable);
            }

            return system;
        }
        public T GetSystem<T>() where T : class, IGameSystem
        {
            if (systemDic.ContainsKey(typeof(T)))
            {
                return systemDic[typeof(T)] as T;
            }
            return null;
        }
        public void SystemUpdate()
        {
            for (int i = 0; i < updatableList.Count; i++)
            {
                updatableList[i].Update();
            }
        }
        public void RemoveAllSystem()
        {
            if (systemDic.Count == 0)
            {
                return;
            }
            // Release must not add or remove systems here.
            foreach (var kvp in systemDic)
            {
                kvp.Value.Release();
            }
            systemDic.Clear();
            updatableList.Clear();
        }

        public T AddUI<T>(GameObject canvas) where T : IUserInterface, new()
        {
            if (uiDic.ContainsKey(typeof(T)))
            {
                return default(T);
            }
            T ui = new T();
            ui.Initialize(canvas);
            uiDic.Add(ui.GetType(), ui);
            return ui;
        }
        public T GetUI<T>() where T : IUserInterface
        {
            if (uiDic.ContainsKey(typeof(T)))
            {
                return (T)uiDic[typeof(T)];
            }
            return default(T);
        }
        public void RemoveAllUI()
        {
            if (uiDic.Count == 0)
            {
                return;
            }
            foreach (var kvp in uiDic)
            {
                kvp.Value.Release();
            }
            uiDic.Clear();
        }
    }
}
