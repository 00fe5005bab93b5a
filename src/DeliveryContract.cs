/*
 * Shows a delivery contract sheet as a modal screen and lets the player sign it with X or reject
 * it with B. Show(contract, callback) stores the contract, resets it to Unsigned, formats its
 * terms into strings once, takes the player's input focus and turns the component on. While the
 * contract is Signing, Update reveals the player's signature a little each frame, then hands the
 * contract to player.ActivateContract. Once the contract reports Active, the signed sheet stays up
 * for a short delay before Hide turns the component off and runs the callback. Rejecting also ends
 * in Hide, so the callback runs on both paths.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace OI2
{
    public class DeliveryContract : DrawableGameComponent, IControllable
    {
		// variables
		private SpriteBatch batch;
        private Texture2D gfxcontract;
        private Texture2D gfxsubscribe;
        private Texture2D gfxlogo;

        private Player player;
        private Callback callback;
        private Contract contract;
        
        // strings
        private string strcontinent;
        /// <summary>
        /// Built once per Show by BuildStrings, so Draw only measures and draws them each frame.
        /// </summary>
        private string strsupplyrate;
        private string strduration;
        private string strprofit;
        private string strpenalty;
        
        /// <summary>
        /// Frames left to keep the signed sheet visible; set to 90 when the signature finishes and
        /// counted down only while the contract is Active.
        /// </summary>
        private int wait;
        /// <summary>
        /// Width in pixels of the signature texture drawn so far, from 0 up to 240.
        /// </summary>
        private int psigning;
        /// <summary>
        /// Column of the logo strip to draw, 80 pixels per frame; picked at random on each Show.
        /// </summary>
        private int index;
        
        /// <summary>
        /// OI2.Time stamped by Lock; Update clears locked once more than 8 time units have passed
        /// since then.
        /// </summary>
        private int tlocked;
        private bool locked;
        
	    /// <summary>
	    /// Registers itself with the game but starts hidden and disabled, so Draw and Update do not
	    /// run until Show has set a contract.
	    /// </summary>
	    public DeliveryContract( Player player ) : base( OI2.Game )
        {
            this.player = player;
            Visible = false;
			Enabled = false;
			
			DrawOrder = 2;
			
			OI2.Game.Components.Add(this);
		}
        
        protected override void LoadContent()
	    {
            batch = new SpriteBatch( GraphicsDevice );
            gfxcontract = OI2.Game.Content.Load<Texture2D>( "images/office/contract/del_contract" );
            gfxsubscribe = OI2.Game.Content.Load<Texture2D>( "images/office/contract/del_subscribe" );
            gfxlogo = OI2.Game.Content.Load<Texture2D>( "images/office/contract/del_logo" );
	    }
	    	
        public override void Draw( GameTime time )
	    {
		    batch.Begin( SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale( 1f ) );
			
		    batch.Draw( gfxcontract, new Vector2( 432, 119 ), null, Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 0 );
            // The logo is cut from a strip by index, for example index 3 reads the 80x80 cell at x
            // 240. The 0.75 alpha gives a translucent stamp because the batch uses
            // non-premultiplied blending.
            batch.Draw( gfxlogo, new Vector2( 577, 116 ), new Rectangle( index * 80, 0, 80, 80 ), new Color( 1f, 1f, 1f, 0.75f ), 0f, Vector2.Zero, 1, SpriteEffects.None, 0 );
            
            // The continent name is centred on x 617 by subtracting half its measured width. The
            // rows below are right-aligned to x 775 by subtracting the full width.
            batch.DrawString( Fonts.GetFont( 12 ), strcontinent, new Vector2( 617 - Fonts.GetFont(12).MeasureString(strcontinent).X / 2, 280 ), Color.White );
            batch.DrawString( Fonts.GetFont( 12 ), strsupplyrate, new Vector2( 775 - Fonts.GetFont(12).MeasureString(strsupplyrate).X, 324 ), Color.White );
            batch.DrawString( Fonts.GetFont( 12 ), strduration, new Vector2( 775 - Fonts.GetFont(12).MeasureString(strduration).X, 351 ), Color.White );
            batch.DrawString( Fonts.GetFont( 12 ), strprofit, new Vector2( 775 - Fonts.GetFont(12).MeasureString(strprofit).X, 381 ), Color.White );
            batch.DrawString( Fonts.GetFont( 12 ), strpenalty, new Vector2( 775 - Fonts.GetFont(12).MeasureString(strpenalty).X, 410 ), Color.White );
            
            switch ( contract.State )
            {
                case DeliveryContractState.Unsigned:
                    batch.Draw( gfxsubscribe, new Vector2( 455, 470 ), null, Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 0 );		
                    break;
                case DeliveryContractState.Signing:
                    // The source rectangle grows with psigning, so the signature appears to be
                    // written left to right.
                    batch.Draw( player.gfxsignature, new Vector2( 498, 464 ), new Rectangle( 0, 0, psigning, 75 ), Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 0 );
                    break;
                case DeliveryContractState.Active:
                    batch.Draw( player.gfxsignature, new Vector2( 498, 464 ), null, Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 0 );
                    break;
            }
		    
		    batch.End();
    		
		    base.Draw( time );
	    }
        
	    public override void Update( GameTime time )
	    {
            // This runs every frame whether or not anything was locked, so the flag clears itself
            // about 8 time units after Lock.
            if ( OI2.Time - tlocked > 8 )
            {
                Unlock();
            }
            
            if ( contract.State == DeliveryContractState.Signing )
            {
                // The signature grows by 2 pixels per frame, so it takes 120 frames to reach 240.
                // For example, at 238 the step makes it 240, and on the next frame 242 exceeds
                // 240, so it is clamped and the contract is activated.
                if ( psigning + 2 <= 240 )
                    psigning += 2;
                else
                {
                    wait = 90;
                    psigning = 240;
                    
                    player.ActivateContract( contract );
                }
            }
        
            if ( contract.State == DeliveryContractState.Active )
            {
                // After 90 frames of wait, Hide closes the sheet and runs the callback.
                if ( wait > 0 )
                    wait--;
                else
                    Hide();
            }
			
		    base.Update( time );	
	    }
        
        
        private void Lock()
        {
            tlocked = OI2.Time;
            locked = true;
        }
        
        private void Unlock()
        {
            locked = false;            
        }

	    public void X_R( Controller controller )
        {
            // Acts only while Unsigned, so presses during or after signing are ignored.
            if ( contract.State == DeliveryContractState.Unsigned )
            {
                contract.Sign();
                
                Soundbox.Play( "signing", 1f, 0f, 0f );
            }
        }
    	
	    public void B_R( Controller controller )
        {
            if ( contract.State == DeliveryContractState.Unsigned )
            {
                // Rejecting closes the sheet at once and runs the callback without the signing
                // delay.
                contract.Reject();
        
                Soundbox.Play( "paperrip", 1f, 0f, 0f );
                Hide();
            }
        }
    	
        public void JoyLeft( Controller controller, ref float x, ref float y ){ }
        public void JoyLeftX( Controller controller, ref float input ){ }
        public void JoyLeftY( Controller controller, ref float input ){ }
        public void DPad( Controller controller, ref float x, ref float y ){ }
        public void JoyRight( Controller controller, ref float x, ref float y ){ }
        public void JoyRightX( Controller controller, ref float input ){ }
        public void JoyRightY( Controller controller, ref float input ){ }
        public void TriggerLeft( Controller controller, ref float input ){ }
        public void TriggerRight( Controller controller, ref float input ){ }
        public void RB_P( Controller controller ){ }
        public void RB_R( Controller controller ){ }
        public void LB_P( Controller controller ){ }
        public void LB_R( Controller controller ){ }
        public void A_P( Controller controller ){ }
        public void A_R( Controller controller ){ }
        public void B_P( Controller controller ){ }
        public void X_P( Controller controller ){ }
        public void Y_P( Controller controller ){ }
        public void Y_R( Controller controller ){ }
        public void LSTICK_P( Controller controller ){ }
        public void LSTICK_R( Controller controller ){ }
        public void RSTICK_P( Controller controller ){ }
        public void RSTICK_R( Controller controller ){ }
        public void BACK_P( Controller controller ){ }
        public void BACK_R( Controller controller ){ }
        public void START_P( Controller controller ){ }
        public void START_R( Controller controller ){ }
    
        private void BuildStrings()
        {
            strcontinent = Strings.Continent2String( contract.Continent );
            strsupplyrate = Strings.Barrel2StringWO( contract.SupplyRate );
            
            // Only the four known durations set a label; any other value leaves strduration as it
            // was.
            switch ( contract.Duration )
            {
                case ContractDuration.Months6:
                    strduration = "6 MTH";
                    break;
                case ContractDuration.Months12:
                    strduration = "12 MTH";
                    break;
                case ContractDuration.Months18:
                    strduration = "18 MTH";
                    break;
                case ContractDuration.Months24:
                    strduration = "24 MTH";
                    break;
            }

            strprofit = Strings.Cash2StringF( contract.Profit );
            strpenalty = Strings.Cash2StringF( contract.Penalty );
        }
        
        public void Show( Contract contract, Callback callback )
	    {
            this.callback = callback;
            this.contract = contract;
            // The state is forced back to Unsigned so the sheet always opens waiting for a
            // decision, whatever state the contract had.
            this.contract.State = DeliveryContractState.Unsigned;
		    
            BuildStrings();
            
            Show();
	    }
        
        private void Show()
	    {
            // Resets the signature reveal so an earlier signing is not shown half-drawn.
            psigning = 0;
            index = Tools.RandomBetween( 0, 8 );

            player.Focus = this;
            
		    Enabled = true;
		    Visible = true;
		    
		    Soundbox.Play( "newspaper", 1f, 0f, 0f );
	    }
	    
	    private void Hide()
	    {
		    Enabled = false;
		    Visible = false;
		    // Runs after the component is off, so the callback sees the sheet already closed.
		    callback();
	    }
    }	
}
