/*
 * Models one stick of dynamite carried by a worker. It starts in a pocket row and, once placed on
 * a tower, burns a fuse and then blows up. A static counter gives each new stick a slot that
 * spaces its pocket icon, and the Index setter restarts that numbering. SetDynamite attaches the
 * stick to a tower and arms it. Update counts the fuse down on every second tick and animates the
 * flame. Explode damages the tower, lowers its stick count and kills the worker if they stand
 * within 85 units. Show must supply the player before the component is enabled, because Update
 * reads the player's gamepad.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace OI2
{
    public class Dynamite : DrawableGameComponent
    {
		// variables
		private SpriteBatch batch;
		
		Player player;
		
		Texture2D gfxfuse;
		Texture2D gfxdynamite;
		Texture2D gfxdynamitesmall;
		
		private DynamitState state;
		
		private Tower tower;
		private Worker worker;
		
		private int timer;
		private int updatefirex;
		private int updatefirey;
		
		/// <summary>
		/// Shared across instances; each constructor takes the current value as its slot and
		/// increments it.
		/// </summary>
		private static int index;
		private int cindex;
		private int tindex;
		
	    public Dynamite( Worker worker ) : base( OI2.Game )
        {
			this.worker = worker;

            // Each pocket icon sits 13 pixels further left per slot, so slot 2 is drawn at x 267.
            cindex = index;
            index++;
            
            state = DynamitState.Pocket;
            
            DrawOrder = 600;
			
			// 168 fuse steps at one step per two ticks give about 336 ticks from arming to
			// explosion.
			timer = 168;
			
			Enabled = false;
			Visible = false;

            OI2.Game.Components.Add(this);
		}
        
        protected override void LoadContent()
	    {
            batch = new SpriteBatch( GraphicsDevice );
		
            gfxdynamite = OI2.Game.Content.Load<Texture2D>( "images/extinguish/ext_dynamite" );
            gfxdynamitesmall = OI2.Game.Content.Load<Texture2D>( "images/extinguish/ext_dynamite_small" );
            gfxfuse = OI2.Game.Content.Load<Texture2D>( "images/extinguish/ext_fire" );
	    }
	    	
        public override void Draw( GameTime time )
	    {
		    batch.Begin( SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale( 1f ) );
		
            switch ( state )
            {
                case DynamitState.Pocket:
		            batch.Draw( gfxdynamite, new Vector2( 293 - (cindex * 13), 75 ), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0 );
                    break;
                case DynamitState.Set:
		            // The small sprite frame follows the tower's stick count, for example 2 sticks
		            // selects the 45-pixel cell at x 45.
		            batch.Draw( gfxdynamitesmall, new Vector2( tower.Position.X - 22, tower.Position.Y - 112 ), new Rectangle( ( tower.DynamiteCount - 1 ) * 45, 0, 45, 45 ), Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0 );
                    // The flame sits at 350 plus timer, so it slides left from x 518 to 350 as the
                    // fuse burns. Each 200-pixel sheet cell is scaled to 36 pixels.
                    batch.Draw( gfxfuse, new Vector2( 350 + timer, 73 ), new Rectangle( updatefirex * 200, updatefirey * 200, 200, 200 ), Color.White, 0f, Vector2.Zero, new Vector2( 0.18f, 0.18f ), SpriteEffects.None, 0 );
                    break;
            }
		    
		    batch.End();
    		
		    base.Draw( time );
	    }
        
	    public override void Update( GameTime time )
	    {
            // The countdown and flame freeze while the system guide is open or the player's pad is
            // disconnected.
            if ( !Guide.IsVisible )
            {
                if ( GamePad.GetState( player.Index ).IsConnected )
                {
                    if ( state == DynamitState.Set )
                    {
                        if ( OI2.Time % 2 == 0 )
                        {
                            if ( timer > 0 )
                                timer--;
                            else
                                Explode();
                        }
                    }
    
                    // Every 6 ticks the flame steps through a 6-column sheet: x runs 0 to 5, then
                    // resets while y advances. When y reaches 5, the next step sets it back to 0.
                    if ( OI2.Time % 6 == 0 )
                    {
                        if ( updatefirey < 5 )
                        {
                            if ( updatefirex < 5 )
                                updatefirex++;
                            else
                            {
                                updatefirex = 0;
                                updatefirey++;
                            }
                        }
                        else
                            updatefirey = 0;
                    }
                }
            }
			
		    base.Update( time );	
	    }
   
        public void SetDynamite( Tower tower )
        {
            this.tower = tower;
            tindex = tower.DynamiteCount;

            Soundbox.Play( "dynamite", 1f, 0f, 0f );
            
            state = DynamitState.Set;
        }
        
        private void Explode()
        {
            tower.Explosion();
            tower.DynamiteCount -= 1;
            
            // Leaving the Set state stops both the countdown and the drawing, so Explode cannot
            // fire twice.
            state = DynamitState.Exploded;
            
            Soundbox.Play( "explosion", 1f, 0f, 0f );
            
            // The worker dies if they are within 85 units of the tower.
            if ( Tools.Distance2D( tower.Position, worker.Position ) < 85 )
                worker.Die();
        }
        
        public DynamitState State
        {
            get { return state; }
        }
        
        public static int Index
        {
            set { index = value; }
        }
    
        public void Show( Player player )
	    {
            this.player = player;
            
		    Enabled = true;
		    Visible = true;
	    }
	    
	    public void Hide()
	    {
		    Enabled = false;
		    Visible = false;
	    }
    }
}
