using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// Scene-level owner of the café's SystemCore. Its Update drives the IUpdatable systems. The
    /// static helpers all forward to it, and while no Core has run Awake they return default(T),
    /// which is null for class types, or do nothing.
    /// </summary>
    public sealed class Core : MonoInstance<Core>
    {
        SystemCore systemCore;
        bool isInitialized = false;

        void Awake()
        {
            // Registers this component first, so the GetInstance() calls that follow resolve to
            // it.
            SetMonoInstance( this );
            GetInstance().systemCore = new SystemCore();
            GetInstance().isInitialized = true;
        }

        void Update()
        {
            GetInstance().systemCore.SystemUpdate();
        }

        private void OnDestroy()
        {
            // Destroying the component tears down everything it registered.
            Release();
        }

        /// <summary>
        /// Does nothing unless Awake has run. Otherwise it clears the systems, then the UI, and
        /// finally the instance registration.
        /// </summary>
        public void Release()
        {
            if( IsInitialized() == false ) { return; }
            RemoveAllSystem();
            RemoveAllUI();
            GetInstance().RemoveInstance();
        }

        public static T AddSystem<T>() where T : class, IGameSystem, new()
        {
            if( IsInitialized() == false ) { return default(T); }
            return GetInstance().systemCore.AddSystem<T>();
        }

        public static T GetSystem<T>() where T : class, IGameSystem
        {
            if( IsInitialized() == false ) { return default(T); }
            return GetInstance().systemCore.GetSystem<T>();
        }

        /// <summary>
        /// サブシステムすべて削除
        /// </summary>
        public static void RemoveAllSystem()
        {
            if( IsInitialized() == false ) { return; }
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
            if( IsInitialized() == false ) { return default(T); }
            return GetInstance().systemCore.AddUI<T>( canvas );
        }

        /// <summary>
        /// ユーザーインターフェースを取得する
        /// </summary>
        /// <typeparam name="T">IUserInterfaceを継承したクラスを引数に</typeparam>
        /// <returns></returns>
        public static T GetUI<T>() where T : IUserInterface
        {
            if( IsInitialized() == false ) { return default(T); }
            return GetInstance().systemCore.GetUI<T>();
        }

        /// <summary>
        /// 登録されたユーザインターフェースをすべて削除する
        /// </summary>
        public static void RemoveAllUI()
        {
            if( IsInitialized() == false ) { return; }
            GetInstance().systemCore.RemoveAllUI();
        }

        /// <summary>
        /// SystemCoreのインスタンスを管理しているか。Coreが無いシーン(TutorialScene など)ではfalse。
        /// </summary>
        /// <returns></returns>
        static bool IsInitialized() { return isValid() && GetInstance().isInitialized; }

    }
}
