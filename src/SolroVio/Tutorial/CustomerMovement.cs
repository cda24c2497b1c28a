/*
 * Drives one customer's wandering in UI space as a per-frame state machine stepped by
 * Customer.Update. Wandering loops through PreWander, ActWander, PreIdle and ActIdle, picking a
 * random point and then a random pause. SetLeaveAIState switches to PreLeave, which plays the
 * leave animation. After a half-second countdown the customer is unregistered from CustomerSystem
 * and hidden. Each step also rescales the customer by its height on screen.
 */
using UnityEngine;

namespace SolroVio.Tutorial
{
    public class CustomerMovement
    {

        public CustomerMovement(Customer customer)
        {
            if ( customer == null ) { return; }
            this.customer = customer;
            // Seconds the Leave state waits after the leave trigger before the customer is
            // removed.
            leftDelayTime = 0.5f;
        }


        protected Customer customer;
        protected Vector2 wanderTarget;
        protected float idleTime;
        protected float idlingTime;

        float leftDelayTime;



        /// <summary>
        /// Pre states run for a single frame to set up values and animation. Act states repeat
        /// until their condition is met.
        /// </summary>
        public ENUM_CAIState action;

        public void InitAIState()
        {
            action = ENUM_CAIState.Init;
        }

        public void UpdateAI()
        {
            // A hidden customer neither moves nor rescales, and its state stays where it was.
            if( customer.GameObject.activeSelf == false ) { return; }


            Perspective();

            switch( action )
            {
                // init
            case ENUM_CAIState.Init:
            {
                    // Init only hands over to PreWander, so a customer starts by walking.
                    action = ENUM_CAIState.PreWander;
                }
                break;
           
                // アイドリング
                case ENUM_CAIState.PreIdle:
                {
                    // ランダム値
                    idleTime = GetRandomIdleTime();

                    // 表示されているか
                    if( (customer.RectTransform.parent).gameObject.activeSelf )
                    {
                        customer.Animator.SetBool("Walk", false);
                    }

                    action = ENUM_CAIState.ActIdle;
                    break;
                }


                case ENUM_CAIState.ActIdle:
                {
                    // 表示されているか
                    if( (customer.GameObject.transform.parent).gameObject.activeSelf )
                    {
                        customer.Animator.SetBool("Walk", false);
                    }

                    // Time builds up across frames. With an idle time of 2.0, the customer stands
                    // for about 120 frames at 60 fps before wandering again.
                    idlingTime += Time.deltaTime;
                    if (idlingTime > idleTime)
                    {
                        idlingTime = 0.0f;
                        action = ENUM_CAIState.PreWander;
                    }
                    break;
                }


            // ウロウロ
            case ENUM_CAIState.PreWander:
                {
                    // ランダム値
                    wanderTarget = new Vector2( GetRandomRange_X(), GetRandomRange_Y() );
                    // 表示されているか
                    if( (customer.RectTransform.parent).gameObject.activeSelf )
                    {
                        customer.Animator.SetBool("Walk", true);
                    }
                    // Facing is set once per leg from the target chosen above, not every frame.
                    Flip( wanderTarget );

                    action = ENUM_CAIState.ActWander;
                    break;
                    
                }
                
            case ENUM_CAIState.ActWander:
                {
                    // 表示されているか
                    if( (customer.RectTransform.parent).gameObject.activeSelf )
                    {
                        customer.Animator.SetBool("Walk", true);
                    }
                    var result = MoveToTarget( wanderTarget );
                    if( result == true )
                    {
                        action = ENUM_CAIState.PreIdle;
                    }
                    break;
                }


            // 帰る
            case ENUM_CAIState.PreLeave:
                {
                    // While the parent is hidden, the state stays PreLeave. The leave trigger then
                    // fires once the parent shows again.
                    if( (customer.GameObject.transform.parent).gameObject.activeSelf )
                    {
                        customer.Animator.SetTrigger( "Leave" );
                        action = ENUM_CAIState.Leave; 
                    }
                    break;
                }
            case ENUM_CAIState.Leave:
                {
                    leftDelayTime -= Time.deltaTime;

                    // Once the countdown reaches zero, this block runs again on any frame the
                    // customer is still in Leave and active. Hiding the object makes the
                    // activeSelf check at the top skip further updates.
                    if( leftDelayTime <= 0.0f )
                    {
                        // 画面から消える
                        Core.GetSystem<CustomerSystem>().RemoveCustomer( customer.GameObject.GetInstanceID() );
                        customer.GameObject.SetActive( false );
                        // The coin, raycast flag and image scale are put back so the hidden object
                        // can be shown again in its starting look.
                        if( customer.CoinObject != null ) { customer.CoinObject.SetActive( false ); }
                        if( customer.Raycast != null ) { customer.Raycast.raycastTarget = true; }
                        customer.Image.rectTransform.localScale = Vector3.one;
                    }
                    
                    break;
                }

            }
            
        }

        public void SetLeaveAIState()
        {
            // A PreLeave already set is left alone. Any other state, Leave included, is replaced.
            if( action != ENUM_CAIState.PreLeave ) { action = ENUM_CAIState.PreLeave; }
        }

        /// <summary>
        /// オブジェクトを移動し、移動が終了したらtrueを返す
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        bool MoveToTarget( Vector3 target )
        {
            // MoveTowards moves at most CUSTOMER_MOVE_SPEED units per call toward wanderTarget.
            // Once within 0.01 units, the position snaps exactly onto the target.
            var isEnd = false;

            // 移動
            customer.RectTransform.localPosition = Vector3.MoveTowards(customer.RectTransform.localPosition, wanderTarget, ConstData.CUSTOMER_MOVE_SPEED);
            
            // 移動終了
            if( Vector3.Magnitude( target - customer.RectTransform.localPosition ) < 0.01f )
            {
                customer.RectTransform.localPosition = target;
                isEnd = true;
            }

            return isEnd;
        }


        void Flip( Vector2 target )
        {
            // A target to the right rotates the image 180 degrees around Y, mirroring it. A target
            // to the left or straight above or below keeps the default facing.
            customer.Image.rectTransform.localRotation = target.x > customer.RectTransform.localPosition.x ?
                                                          Quaternion.Euler( 0, 180, 0 ) : Quaternion.identity;
        }

        void Perspective()
        {
            float posY = customer.RectTransform.position.y;    // 図形の高さ
            // Higher on screen means smaller: a world y of 5 gives scale 0.8, 0 gives 1.0, and -5
            // gives 1.2.
            float scale = 1f + (posY * -0.04f);    // 図形のスケール
            Vector3 scale3D = new Vector3( scale, scale );    // そのスケールを設定
            customer.RectTransform.localScale = scale3D;
      }







        // 確率栗出しの範囲
        float GetRandomRange_X() { return Random.Range( ConstData.CUSTOMER_MOVE_RANGE_X.x, ConstData.CUSTOMER_MOVE_RANGE_X.y ); }
        /// <summary>
        /// Each range vector holds its minimum in x and its maximum in y.
        /// </summary>
        float GetRandomRange_Y() { return Random.Range( ConstData.CUSTOMER_MOVE_RANGE_Y.x, ConstData.CUSTOMER_MOVE_RANGE_Y.y ); }
        float GetRandomIdleTime() { return Random.Range( ConstData.CUSTOMER_RANDOM_IDLE_TIME.x, ConstData.CUSTOMER_RANDOM_IDLE_TIME.y ); }
    }
}
