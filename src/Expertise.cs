/*
 * Shows an expert's report on one oilfield over the world map and records the player's verdict on
 * it. Show(player, continent, oilfield) stores the context, formats every field into display
 * strings once, takes the player's input focus and turns the component on. A, Y, X and B each mark
 * the oilfield with a rating (Great, Fine, Junk or None) and flag its expertise as acquired, then
 * Hide gives focus back to the continent. Because the strings are built only on Show, the card is
 * a snapshot and does not track changes while it is open.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace OI2
{
    public class Expertise : DrawableGameComponent, IControllable
    {
		// variables
		private SpriteBatch batch;
        private Texture2D gfxexpertise;

        private Player player;
        private Oilfield oilfield;
        private Continent continent;

        // strings
        private string strid;
        private string strregion;
        private string strowner;
        private string strstatus;
        private string strprice;
        private string strcosts;
        private string strprofit;
        private string strdamage;
        
        /// <summary>
        /// OI2.Time stamped by Lock; Update clears locked once more than 8 time units have passed
        /// since then.
        /// </summary>
        private int tlocked;
        private bool locked;
		
		/// <summary>
		/// Registers itself with the game but starts hidden and disabled, so Draw and Update wait
		/// for Show.
		/// </summary>
		public Expertise() : base( OI2.Game )
        {
			Visible = false;
			Enabled = false;
			
			DrawOrder = 5;
			
			OI2.Game.Components.Add( this );
		}
        
        protected override void LoadContent()
	    {
            batch = new SpriteBatch( GraphicsDevice );
            gfxexpertise = OI2.Game.Content.Load<Texture2D>( "images/worldmap/expertise/expertise" );
	    }
	    	
        public override void Draw( GameTime time )
	    {
		    batch.Begin( SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale( 1f ) );
			
		    batch.Draw( gfxexpertise, new Vector2( 372, 72 ), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0 );
            // The ID sits in the header, and the remaining rows are placed 37 pixels apart
            // starting at y 200.
            batch.DrawString( Fonts.GetFont( 16 ), strid, new Vector2( 673, 126 ), Color.White );
            batch.DrawString( Fonts.GetFont( 16 ), strregion, new Vector2( 624, 200 ), Color.White );
            batch.DrawString( Fonts.GetFont( 16 ), strowner, new Vector2( 624, 237 ), Color.White );
            batch.DrawString( Fonts.GetFont( 16 ), strstatus, new Vector2( 624, 274 ), Color.White );
            batch.DrawString( Fonts.GetFont( 16 ), strprice, new Vector2( 624, 311 ), Color.White );
            batch.DrawString( Fonts.GetFont( 16 ), strcosts, new Vector2( 624, 348 ), Color.White );
            batch.DrawString( Fonts.GetFont( 16 ), strprofit, new Vector2( 624, 385 ), Color.White );
            batch.DrawString( Fonts.GetFont( 16 ), strdamage, new Vector2( 624, 422 ), Color.White );
		    		
		    batch.End();
    		
		    base.Draw( time );
	    }
        
	    public override void Update( GameTime time )
	    {
            if ( OI2.Time - tlocked > 8 )
            {
                Unlock();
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
    	
        /// <summary>
        /// A rates the field Great. Each of the four rating buttons marks the field first and then
        /// flags the expertise, before closing.
        /// </summary>
        public void A_R( Controller controller )
        {
            oilfield.Mark( MarkingType.Great );
            oilfield.SetExpertiseAquired();
            
            Hide();
        }
        
	    public void X_R( Controller controller )
        {
            oilfield.Mark( MarkingType.Junk );
            oilfield.SetExpertiseAquired();
            
            Hide();
        }
	
	    public void Y_R( Controller controller )
        {
            oilfield.Mark( MarkingType.Fine );
            oilfield.SetExpertiseAquired();
            
            Hide();
        }
    	
	    /// <summary>
	    /// B counts as a verdict too: it clears the marking but still flags the expertise as
	    /// acquired.
	    /// </summary>
	    public void B_R( Controller controller )
        {
            oilfield.Mark( MarkingType.None );
            oilfield.SetExpertiseAquired();
            
            Hide();
        }
    	
        public void JoyLeft( Controller controller, ref float x, ref float y ){ }
        public void JoyLeftX( Controller controller, ref float input ){ }
        public void JoyLeftY( Controller controller, ref float input ){ }
        public void JoyRight( Controller controller, ref float x, ref float y ){ }
        public void JoyRightX( Controller controller, ref float input ){ }
        public void JoyRightY( Controller controller, ref float input ){ }
        public void DPad( Controller controller, ref float x, ref float y ){ }
        public void TriggerLeft( Controller controller, ref float input ){ }
        public void TriggerRight( Controller controller, ref float input ){ }
        public void RB_P( Controller controller ){ }
        public void RB_R( Controller controller ){ }
        public void LB_P( Controller controller ){ }
        public void LB_R( Controller controller ){ }
        public void A_P( Controller controller ){ }
        public void B_P( Controller controller ){ }
        public void X_P( Controller controller ){ }
        public void Y_P( Controller controller ){ }
        public void LSTICK_P( Controller controller ){ }
        public void LSTICK_R( Controller controller ){ }
        public void RSTICK_P( Controller controller ){ }
        public void RSTICK_R( Controller controller ){ }
        public void BACK_P( Controller controller ){ }
        public void BACK_R( Controller controller ){ }
        public void START_P( Controller controller ){ }
        public void START_R( Controller controller ){ }
    
        private void InitStrings( Continent continent, Oilfield oilfield )
        {
            strid = "EXPERTISE #" + oilfield.ID;
            strregion = Strings.Continent2String( continent.Type );

            // A field with no owner is shown as NONE instead of a company name.
            if ( oilfield.Owner == null )
                strowner = "NONE";
            else
                strowner = Strings.Company2String( oilfield.Owner.Company );

            // The checks run in order, so FOR SALE wins over everything. Burning, regenerating and
            // dried-out apply only to fields with an owner other than the government. A burning
            // government field that is not for sale therefore reads NOT FOR SALE.
            if ( oilfield.IsForSale )
                strstatus = "FOR SALE";
            else if (oilfield.Owner != null && oilfield.Owner != Player.Government && oilfield.IsBurning)
                strstatus = "BURNING";
            else if (oilfield.Owner != null && oilfield.Owner != Player.Government && oilfield.Drilled == false && oilfield.Damaged == true)
                strstatus = "REGENERATING";
            else if (oilfield.Owner != null && oilfield.Owner != Player.Government && oilfield.Drilled == false)
                strstatus = "DRIED OUT";
            else
                strstatus = "NOT FOR SALE";

            strprice = Strings.Cash2StringF( oilfield.CurrentPrice );
            strcosts = Strings.Cash2StringF( oilfield.Costs );
            strprofit = Strings.Barrel2StringF( oilfield.TheoreticOutput );

            // Only the viewing player sees exact damage on their own field; everyone else sees
            // just DAMAGED.
            if ( oilfield.Damaged == true )
            {
                if ( oilfield.Owner != null && oilfield.Owner == player )
                {
                    // The damage fraction becomes a whole percent by truncation, so 0.375 shows as
                    // 37.
                    strdamage = Strings.Damage2String( (int)( oilfield.Damage * 100 ), oilfield.DamageDuration );
                }
                else
                    strdamage = "DAMAGED";
            }
            else
                strdamage = "NO DAMAGE";
           
        }
	    
        public void Show( Player player, Continent continent, Oilfield oilfield )
	    {
            this.player = player;
            this.continent = continent;
            this.oilfield = oilfield;
            
		    Show();
	    }
        
        private void Show()
	    {
            // Strings are rebuilt before the card becomes visible, so Draw never shows a previous
            // field's values.
            InitStrings( continent, oilfield );

            player.Focus = this;
		    Enabled = true;
		    Visible = true;
		    
		    Soundbox.Play( "map_fade_in", 1f, 0f, 0f );
	    }
	    
	    private void Hide()
	    {
		    Enabled = false;
		    Visible = false;

            // Focus returns to the continent passed to Show, so map input resumes where the card
            // was opened.
            player.Focus = continent;
		    
		    Soundbox.Play( "map_fade_out", 1f, 0f, 0f );	
	    }
    }
}
