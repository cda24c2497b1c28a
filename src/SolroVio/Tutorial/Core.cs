/*
 * Keeps one scene-wide SystemCore behind static calls, so other code can add, fetch and remove
 * game systems and UI by type without holding a reference. Awake registers the component as the
 * MonoInstance and creates the SystemCore. Update drives it once per frame, and OnDestroy tears
 * everything down. Every static call first checks the initialized flag. Without it, the call
 * returns default(T), which is null for class types, or does nothing.
 */
using UnityEngine;
using SolroVio.Utility;

namespace SolroVio.Tutorial
{
    public sealed class Core : MonoInstance<Core>
    {
        SystemCore systemCore;
        bool isInitialized = false;

        void Awake()
        {
            SetMonoInstance( this );
            if( GetInstance().systemCore != null )
            {
            }
            // A fresh SystemCore replaces any earlier one. The flag set just after it is what lets
            // the static calls below reach it.
            GetInstance().systemCore = new SystemCore();
            GetInstance().isInitialized = true;
        }

        void Update()
        {
            // Runs each frame with no flag check. It relies on Awake having built systemCore
            // before the first Update.
            GetInstance().systemCore.SystemUpdate();
        }

        private void OnDestroy()
        {
            GetInstance().Release();
        }

        public void Release()
        {
            // Release can be reached from OnDestroy as well as directly. Without a SystemCore
            // there is nothing to tear down.
            if( GetInstance().IsInitialized() == false ) { return; }
            // Systems go first, then UI, then the instance. The instance is removed last because
            // each Remove call above still reaches the SystemCore through GetInstance.
            RemoveAllSystem();
            RemoveAllUI();
            GetInstance().RemoveInstance();
        }

        /// <summary>
        /// For example, AddSystem&lt;CustomerSystem&gt;() called before Awake has run returns null
        /// rather than throwing, so callers should check the result.
        /// </summary>
        public static T AddSystem<T>() where T : class, IGameSystem, new()
        {
            if( GetInstance().IsInitialized() == false ) { return default(T); }
            return GetInstance().systemCore.AddSystem<T>();
        }

        public static T GetSystem<T>() where T : class, IGameSystem
        {
            if( GetInstance().IsInitialized() == false ) { return default(T); }
            return GetInstance().systemCore.GetSystem<T>();
        }

        public static void RemoveSystem<T>() where T : IGameSystem
        {
            if( GetInstance().IsInitialized() == false ) { return; }
            GetInstance().systemCore.RemoveSystem<T>();
        }

        /// <summary>
        /// サブシステムすべて削除
        /// </summary>
        public static void RemoveAllSystem()
        {
            if( GetInstance().IsInitialized() == false ) { return; }
            GetInstance().systemCore.RemoveAllSystem();
        }

        /// <summary>
        /// ユーザーインターフェース作成
        /// </summary>
        /// <typeparam name="T">IUserInterfaceを継承</typeparam>
        /// <param name="canvas"></param>
        /// <returns></returns>
        public static T AddUI<T>( GameObject canvas ) where T : IUserInterface, new()
        {
            if( GetInstance().IsInitialized() == false ) { return default(T); }
            return GetInstance().systemCore.AddUI<T>( canvas );
        }

        /// <summary>
        /// ユーザーインターフェースを取得する
        /// </summary>
        /// <typeparam name="T">IUserInterfaceを継承したクラスを引数に</typeparam>
        /// <returns></returns>
        public static T GetUI<T>() where T : IUserInterface
        {
            if( GetInstance().IsInitialized() == false ) { return default(T); }
            return GetInstance().systemCore.GetUI<T>();
        }

        /// <summary>
        /// ユーザーインターフェースを削除
        /// </summary>
        public static void RemoveUI<T>() where T : IUserInterface
        {
            if( GetInstance().IsInitialized() == false ) { return; }
            GetInstance().systemCore.RemoveUI<T>();
        }

        /// <summary>
        /// 登録されたユーザインターフェースをすべて削除する
        /// </summary>
        public static void RemoveAllUI()
        {
            if( GetInstance().IsInitialized() == false ) { return; }
            GetInstance().systemCore.RemoveAllUI();
        }
        
        /// <summary>
        /// SystemCoreのインスタンスを管理しているか
        /// </summary>
        /// <returns></returns>
        bool IsInitialized() { return GetInstance().isInitialized; }

    }
}
