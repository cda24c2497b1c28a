using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    /// <summary>
    /// A tappable café customer. The first valid tap pays money and exp, records the tap and sends
    /// the customer away.
    /// </summary>
    public class Customer : OnClickObject
    {
        public Customer( CustomerPreset preset, GameObject gameObject, int clickCount ) : base( gameObject, clickCount )
        {
            // マスターデータあるとき
            if ( preset != null )
            {
                // Without a preset, ID, money and exp stay 0. OnClick indexes ClickCountData by ID
                // - 1, so tapped customers need an ID of 1 or more.
                ID = preset.ID;
                money = preset.money;
                exp = preset.exp;
            }

            // 子オブジェクト格納
            RectTransform[] children = GameObject.GetComponentsInChildren<RectTransform>(true);
            // Relies on prefab child order. GetComponentsInChildren includes the root at index 0,
            // so [1] is the coin and [2] is the character image.
            CoinObject = children[1].gameObject;
            Image      = children[2].GetComponent<Image>();
            // The raycast image must be the first child of the character image.
            Raycast    = Image.transform.GetChild( 0 ).GetComponent<Image>();
            Animator   = Image.GetComponent<Animator>();

            // 行動処理
            Movement = new CustomerMovement(this);
        }

        /// <summary>
        /// For objects that walk like a customer but are not one (the shiba inu). This constructor
        /// leaves ID at 0 and CoinObject and Raycast null; the image and animator are on the root.
        /// </summary>
        public Customer( GameObject gameObject, int clickCount ) : base( gameObject, clickCount )
        {
            Image = GameObject.GetComponent<Image>();
            Animator = GameObject.GetComponent<Animator>();

            // 行動処理
            Movement = new CustomerMovement(this);
        }

        //ID
        public int ID { get; protected set; }

        // customer movement
        public CustomerMovement Movement { get; protected set; }

        // コインオブジェクト
        public GameObject CoinObject { get; protected set; }

        // character img
        public Image Image { get; protected set; }
        public Image Raycast { get; protected set; }
        // animation
        public Animator Animator { get; protected set; }

        // お客さん情報
        readonly int money; // 報酬金
        readonly int exp; // 報酬経験値

        public override void Update()
        {
            Movement.UpdateAI();
        }

        public override void OnClick()
        {
            // IsValid makes a second tap on the same visit pay nothing.
            if( IsValid == false ) { return; }

            // クリック無効
            IsValid = false;

            // 帰る
            Movement.SetLeaveAIState();
            // コイン生成
            CoinObject.SetActive( true );

            // レイキャストターゲット無効
            Raycast.raycastTarget = false;

            // 報酬、ゲームマネージャーに渡す
            MonoInstance<GameManager>.GetInstance().SaveSystem.AddReward(new Reward(money, exp));

            // ID 1 maps to index 0.
            int stageIndex = ID - 1; // ステージのインデックス
            MonoInstance<GameManager>.GetInstance().SaveSystem.ClickCountData[stageIndex].ClickCount++; // 倒した人数を加算
            MonoInstance<GameManager>.GetInstance().SaveSystem.ClickCountData[stageIndex].Save(); // セーブ

            MonoInstance<MainManager>.GetInstance().observerEvent.ClickCustomer.Notify();
            // Drops this ID from the list of customers currently present.
            MonoInstance<GameManager>.GetInstance().SaveSystem.NowCustomerIDsData.Remove( ID );
        }
    }
}
