/*
 * Drives the main scene's timed events from per-frame countdowns: regular and boss customer
 * arrivals, the Carton and ShibaInu appear-and-stay cycles, the ads offer cycle, and a Kanban
 * effect that adds customers on its own clock. Update returns early while loading, while
 * admobIsPlay is set or while a boss is present, so every countdown freezes then. Initialize
 * caches the Carton and ShibaInu from CustomerSystem, so CustomerSystem must be initialized first.
 * Separately, AddOffLineAccumulatingCustomers turns the time since the last save into a capped
 * number of new customers.
 */
using UnityEngine;

namespace SolroVio
{
    public class TimeSystem : IGameSystem, IUpdatable
    {
        /// <summary>
        /// Hide counts down to the next offer, Show waits for a click until a no-click timeout, and
        /// ShowAndActive runs adsDuration after AdsCusAddStart.
        /// </summary>
        private enum AdsState
        {
            Hide,
            Show,
            ShowAndActive
        }

        /// <summary>
        /// Each next* field counts down to an appearance, while the duration fields below count how
        /// long an appearance lasts.
        /// </summary>
        private float nextCustomerTime;
        private float nextCartonTime;
        private float nextShibaInuTime;
        private float nextAdsTime;

        /// <summary>
        /// Min and max seconds between Carton appearances; the two setters below can change them at
        /// runtime.
        /// </summary>
        public Vector2 CartonRandomCycleTime { get; private set; }

        private float cartonDuration;
        private float shibaInuDuration;
        private float adsDuration;
        private float adsNoClickDuration;

        /// <summary>
        /// Remaining Kanban effect time, and the time until its next added customer.
        /// </summary>
        private float kanbanTime;
        private float kanbanAddCusTime;

        private Carton carton;
        private ShibaInu shibaInu;
        private AdsState adsState;

        /// <summary>
        /// While this is true, the regular customer timer is paused and KanbanTime adds customers
        /// instead.
        /// </summary>
        private bool kanbanEffect = false;

        public TimeSystem()
        {

        }

        public void Initialize()
        {
            // nextCartonTime is not set here and starts at 0, so the first Carton appears on the
            // first frame Update reaches CartonTimer; the first ShibaInu waits 60 seconds.
            SetRandomNextCustomerTime();

            CartonRandomCycleTime = ConstData.AUTO_ADD_CARTON_RANDOM_CYCLE_TIME;
            SetRandomNextAdsTime();
            SetCartonDuration();
            nextShibaInuTime = 60.0f;
            SetShibaInuDuration();

            carton = Core.GetSystem<CustomerSystem>().Carton;
            shibaInu = Core.GetSystem<CustomerSystem>().ShibaInu;

            MonoInstance<MainManager>.GetInstance().observerEvent.AdsCusAddStart.Register(AdsCusAddStartEvent);

            MonoInstance<MainManager>.GetInstance().observerEvent.KanbanEffectStart.Register(UseKanbanItem);
            MonoInstance<MainManager>.GetInstance().observerEvent.KanbanEffectEnd.Register(KanbanItemEnd);
        }

        public void Update()
        {
            /* ローディング中は処理しない */
            if (MonoInstance<GameManager>.GetInstance().IsLoading())
            {
                return;
            }

            /* 動画視聴中は処理しない */
            if (MonoInstance<GameManager>.GetInstance().admobIsPlay)
            {
                return;
            }

            if (MonoInstance<MainManager>.GetInstance().bossAppear)
            {
                return;
            }

            // The customer countdown freezes while the online maximum is reached.
            if (Core.GetSystem<CustomerSystem>().GetCurrentCustomerCount() < Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine)
            {
                CustomerTimer();
            }

            // Carton and ShibaInu are each either waiting to appear or counting their stay,
            // decided by whether the GameObject is active.
            if (!carton.GameObject.activeSelf)
            {
                CartonTimer();
            }
            else
            {
                CartonStayTimer();
            }

            if (!shibaInu.GameObject.activeSelf)
            {
                ShibaInuTimer();
            }
            else
            {
                ShibaInuStayTimer();
            }

            AdsTime();

            KanbanTime();
        }
        
        public void Release()
        {
            
        }


        private void CustomerTimer()
        {
            if (kanbanEffect == true)
            {
                // 看板持ってる間は処理しない
                return;
            }

            nextCustomerTime -= Time.deltaTime;

            if (nextCustomerTime < 0.0f)
            {
                // With CurrentBossAppearClickCount below 1, this cycle tries a boss draw instead
                // of a regular customer. The draw and the click-count reset only happen on the
                // character UI with no system UI open; otherwise this cycle spawns nothing.
                if (Core.GetUI<ClickObjectUI>().CurrentBossAppearClickCount < 1)
                {
                    // ボスの処理
                    if (MonoInstance<MainManager>.GetInstance().GetCurrentUIState() == UIState.eCharacterUI
                        && !MonoInstance<GameManager>.GetInstance().IsSystemUIOpen())
                    {
                        int bossId = Core.GetSystem<CustomerSystem>().RandomIDBossCustomer();

                        if (bossId == 0)
                        {
                            // ボスいないので一般人で処理
                            Core.GetSystem<CustomerSystem>().AddRandomIDCustomer();
                        }
                        else
                        {
                            // ボスに抽選で当たった
                            MonoInstance<MainManager>.GetInstance().StartBossPK(bossId);
                        }

                        // クリック回数のリセット
                        Core.GetUI<ClickObjectUI>().RefreshBossClickCount();
                    }
                }
                else
                {
                    // 一般人の処理
                    Core.GetSystem<CustomerSystem>().AddRandomIDCustomer();
                }


                // The countdown is re-randomized whatever happened, including cycles where nothing
                // spawned.
                SetRandomNextCustomerTime();
            }
        }

        private void CartonTimer()
        {
            nextCartonTime -= Time.deltaTime;
            
            if (nextCartonTime < 0.0f)
            {
                Core.GetSystem<CustomerSystem>().SetRandomCarton();
                SetCartonDuration();
            }
        }

        private void CartonStayTimer()
        {
            cartonDuration -= Time.deltaTime;
            
            if (cartonDuration < 0.0f)
            {
                // On timeout the Carton is hidden and a new random wait from CartonRandomCycleTime
                // begins.
                Core.GetSystem<CustomerSystem>().Carton.GameObject.SetActive(false);
                SetRandomNextCartonTime();
            }
        }

        private void ShibaInuTimer()
        {
            nextShibaInuTime -= Time.deltaTime;

            if (nextShibaInuTime < 0.0f)
            {
                // Without a loaded ad, the countdown stays below zero and this check repeats every
                // frame until an ad loads.
                if (MonoInstance<GameManager>.GetInstance().GetAdsIsLoaded())
                {
                    Core.GetSystem<CustomerSystem>().ShibaInuAppear();
                    SetShibaInuDuration();

                    Singleton<AudioController>.Instance.PlayOneShot("SE14");
                }
            }
        }
        
        private void ShibaInuStayTimer()
        {
            shibaInuDuration -= Time.deltaTime;

            if (shibaInuDuration < 0.0f)
            {
                // ShibaInu is hidden after SHIBAINU_DURATION, then a random wait from the ShibaInu
                // cycle range begins.
                Core.GetSystem<CustomerSystem>().ShibaInu.GameObject.SetActive(false);
                SetRandomNextShibaInuTime();
            }
        }


        private void SetRandomNextCustomerTime()
        {
            nextCustomerTime = Tools.GetRandom(ConstData.AUTO_ADD_CUSTOMER_RANDOM_CYCLE_TIME.x, ConstData.AUTO_ADD_CUSTOMER_RANDOM_CYCLE_TIME.y);
        }

        public void SetRandomNextCartonTime()
        {
            nextCartonTime = Tools.GetRandom(CartonRandomCycleTime.x, CartonRandomCycleTime.y);
        }

        public void AddCartonRandomCycleTime(float minTime, float maxTime)
        {
            // Shifts both bounds and clamps each at zero separately, so (5, 10) plus (-7, -3)
            // gives (-2, 7), clamped to (0, 7). The change takes effect at the next
            // SetRandomNextCartonTime.
            CartonRandomCycleTime += new Vector2(minTime, maxTime);

            if (CartonRandomCycleTime.x < 0.0f)
            {
                CartonRandomCycleTime = new Vector2(0.0f, CartonRandomCycleTime.y);
            }

            if (CartonRandomCycleTime.y < 0.0f)
            {
                CartonRandomCycleTime = new Vector2(CartonRandomCycleTime.x, 0.0f);
            }
        }

        public void SetCartonRandomCycleTime(float minTime, float maxTime)
        {
            CartonRandomCycleTime = new Vector2(minTime, maxTime);
        }

        public void SetRandomNextShibaInuTime()
        {
            nextShibaInuTime = Tools.GetRandom(ConstData.AUTO_ADD_SHIBAINU_RANDOM_CYCLE_TIME.x, ConstData.AUTO_ADD_SHIBAINU_RANDOM_CYCLE_TIME.y);
        }

        public void SetCartonDuration()
        {
            cartonDuration = ConstData.CARTON_DURATION;
        }

        public void SetShibaInuDuration()
        {
            shibaInuDuration = ConstData.SHIBAINU_DURATION;
        }


        // オフラインの時間経過してるかをチェク。その後、オフラインで回収できるお客の数を計算で求める。
        private int CalculateOffLineCustomerAccumulation()
        {
            CustomerSystem customerSystem = Core.GetSystem<CustomerSystem>();

            // セーブしてオフラインになった日時
            System.DateTime dateTime = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.OffLineDateTime;
            // 現在の日時との時間差を求める（単位：秒）
            double differenceTotalSeconds = Tools.CompareDateTimeToSeconds(System.DateTime.Now, dateTime);
            // 差があった分、一分辺りに一人が生成
            int accumulationCount = (int)System.Math.Floor(differenceTotalSeconds / ConstData.AUTO_ADD_CUSTOMER_OFF_LINE_CYCLE_TIME);
            // オフラインの定員（お客の最大数 - 現在の数）。0未満なら0に収まる。
            int offLineMaxCount = Core.GetUI<ClickObjectUI>().MaxCustomerCount_OffLine - customerSystem.GetCurrentCustomerCount();
            // An offline maximum of 8 with 10 customers present gives -2, which is raised to 0 so
            // no offline customers are added.
            if (offLineMaxCount < 0)
            {
                offLineMaxCount = 0;
            }
            // 0より下にならず、もし定員を超えたら最大値に収める
            accumulationCount = Mathf.Clamp(accumulationCount, 0, offLineMaxCount);

            // For example, 650 s offline with a 60 s cycle gives floor(10.8) = 10, and a capacity
            // of 3 clamps that to 3. A clock earlier than the saved time gives a negative count,
            // clamped to 0.
            return accumulationCount;
        }

        // 計算結果の分、お客を生成
        public void AddOffLineAccumulatingCustomers()
        {
            int accumulationCount = CalculateOffLineCustomerAccumulation();
            // Each call may add nothing when CurrentPresets is empty, so fewer customers than
            // counted can appear.
            for (int i = 0; i < accumulationCount; i++)
            {
                Core.GetSystem<CustomerSystem>().AddRandomIDCustomer();
            }

            // クリックボタンの有効・無効判定
            Core.GetSystem<CustomerSystem>().CheckTapButtonIsActive();
        }

        private void AdsTime()
        {
            /* 一定レベル未満は処理しない */
            if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level < 2)
            {
                return;
            }

            switch (adsState)
            {
                // In Hide the offer countdown runs; Show and ShowAndActive each end in HideAds
                // when their own timer expires.
                case AdsState.Hide:  AdsTimer();  break;

                case AdsState.Show:

                    if (MonoInstance<MainManager>.GetInstance().bossAppear)
                    {
                        return;
                    }

                    adsNoClickDuration -= Time.deltaTime;

                    // An offer not taken within ADS_NO_CLICK_DURATION is withdrawn.
                    if (adsNoClickDuration < 0.0f)
                    {
                        HideAds();
                    }
                    
                    break;

                case AdsState.ShowAndActive:

                    if (MonoInstance<MainManager>.GetInstance().bossAppear)
                    {
                        return;
                    }

                    adsDuration -= Time.deltaTime;

                    if (adsDuration < 0.0f)
                    {
                        HideAds();
                    }
                    else
                    {
                        // TopUI shows the remaining time each frame until it runs out.
                        Core.GetUI<TopUI>().UpdateAdsTimeText(adsDuration);
                    }

                    break;
            }
        }

        /// <summary>
        /// Every way out of an offer raises AdsCusAddEnd and schedules the next offer.
        /// </summary>
        private void HideAds()
        {
            adsState = AdsState.Hide;

            MonoInstance<MainManager>.GetInstance().observerEvent.AdsCusAddEnd.Notify();
            SetRandomNextAdsTime();
        }

        private void AdsTimer()
        {
            nextAdsTime -= Time.deltaTime;

            if (nextAdsTime < 0.0f)
            {
                // As with ShibaInu, an unloaded ad leaves the countdown negative and the check
                // repeats each frame.
                if (MonoInstance<GameManager>.GetInstance().GetAdsIsLoaded())
                {
                    ShowAdsEvent();
                }
            }
        }

        /// <summary>
        /// Raises ShowAds and starts the no-click timeout; moving to Show stops AdsTimer from
        /// firing again.
        /// </summary>
        public void ShowAdsEvent()
        {
            MonoInstance<MainManager>.GetInstance().observerEvent.ShowAds.Notify();

            adsNoClickDuration = ConstData.ADS_NO_CLICK_DURATION;
            adsState = AdsState.Show;
        }

        /// <summary>
        /// Registered on AdsCusAddStart. The active ad period also starts the Kanban effect for the
        /// same ADS_DURATION, so customers are added on the Kanban clock while it lasts.
        /// </summary>
        private void AdsCusAddStartEvent()
        {
            adsDuration = ConstData.ADS_DURATION;
            adsState = AdsState.ShowAndActive;

            SetKanbanDuration(ConstData.ADS_DURATION);
            SetKanbanAddCusTime();

            kanbanEffect = true;
        }

        private void SetRandomNextAdsTime()
        {
            nextAdsTime = Tools.GetRandom(ConstData.AUTO_ADD_ADS_RANDOM_CYCLE_TIME.x, ConstData.AUTO_ADD_ADS_RANDOM_CYCLE_TIME.y);
        }

        private void KanbanTime()
        {
            if (kanbanEffect == false)
            {
                return;
            }

            kanbanTime -= Time.deltaTime;

            if (kanbanTime < 0.0f)
            {
                // The effect ends through the KanbanEffectEnd event, whose registered handler
                // KanbanItemEnd clears kanbanEffect.
                MonoInstance<MainManager>.GetInstance().observerEvent.KanbanEffectEnd.Notify();
            }
            else
            {
                kanbanAddCusTime -= Time.deltaTime;

                if (kanbanAddCusTime < 0.0f)
                {
                    // A customer is added every KANBAN_ADD_CUS_DURATION seconds; this call is not
                    // behind the online-maximum check that Update places on CustomerTimer.
                    MonoInstance<MainManager>.GetInstance().AddCustomer();

                    SetKanbanAddCusTime();
                }
            }
        }

        /// <summary>
        /// Registered on KanbanEffectStart; starting again while active overwrites the remaining
        /// time instead of adding to it.
        /// </summary>
        private void UseKanbanItem()
        {
            SetKanbanDuration(ConstData.KANBAN_DURATION);
            SetKanbanAddCusTime();
            kanbanEffect = true;
        }

        private void SetKanbanAddCusTime()
        {
            kanbanAddCusTime = ConstData.KANBAN_ADD_CUS_DURATION;
        }

        private void SetKanbanDuration(float time)
        {
            kanbanTime = time;
        }

        private void KanbanItemEnd()
        {
            kanbanEffect = false;
        }
    }
}
