/*
 * Runs a five-step sabotage dialog (duration, opponent company, attack target, continent,
 * confirmation) drawn over the game. Show hands it a player and a callback, resets the cursors,
 * fetches the opponents and takes that player's controller focus. Stick and d-pad input moves the
 * cursor inside the current step, releasing A advances and releasing B steps back. Every change
 * calls UpdateStrings, which rewrites the dialogue lines Draw prints and stores the chosen
 * duration, victim, target and continent. On confirmation a SabotageJob is built from those fields
 * and passed to the player, and the callback runs either directly or through a message box. Each
 * handled input sets a short lock that Update clears, so a held stick moves one step at a time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace OI2
{
	/// <summary>
	/// Registers itself as a game component and also receives controller input once Show makes it
	/// the player's focus.
	/// </summary>
	public class Sabotage : DrawableGameComponent, IControllable
	{
		private SpriteBatch             batch;
		/// <summary>
		/// One background per step, indexed in the order Draw uses: Duration 0, Company 1, Target
		/// 2, Continent 3, Confirmation 4.
		/// </summary>
		private Texture2D[]             gfxmessage;
		private Texture2D               gfxselection0;
		private Texture2D               gfxselection1;
		private Player                  player;
		private Callback                callback;
		private SabotageState           state;
		private List<string>            strlist;
		private List<Player>            playerlist;
		/// <summary>
		/// hselection0 and vselection0 form a 2x2 grid for the duration step: (0,0)=1 month,
		/// (1,0)=2, (0,1)=3, (1,1)=4.
		/// </summary>
		private int                     hselection0;
		private int                     vselection0;
		/// <summary>
		/// Opponent cursor, 0 to 2, used directly as an index into playerlist.
		/// </summary>
		private int                     hselection1;
		/// <summary>
		/// Target cursor, 0 to 3: tanks, oil fields, price, demand.
		/// </summary>
		private int                     hselection2;
		/// <summary>
		/// Continent cursor, 0 to 8, used both as an index into strcontinents and as the numeric
		/// ContinentType value.
		/// </summary>
		private int                     cselection;
		private int                     duration;
		private Player                  victim;
		private string                  strvictim;
		private AttackType              target;
		private ContinentType           continent;
		private string                  strcontinent;
		private string                  strtarget;
		/// <summary>
		/// OI2.Time value taken when the last input was handled; Update compares against it to
		/// release the lock.
		/// </summary>
		private int                     tlocked;
		private bool                    locked;
		private List<string>            strcontinents;

		/// <summary>
		/// Starts hidden and disabled so neither Draw nor Update runs until Show. The continent
		/// names are built here because they do not depend on the player.
		/// </summary>
		public Sabotage() : base ( OI2.Game )
		{
			Visible                 = false;
			Enabled                 = false;
			BuildContinentStrings ();
			DrawOrder               = 2;
			Game.Components.Add ( this );
		}

		protected override void LoadContent ()
		{
			// All five backgrounds are loaded up front so switching steps never has to load
			// content.
			batch                   = new SpriteBatch ( GraphicsDevice );
			gfxmessage              = new Texture2D[5];
			gfxmessage[0]           = Game.Content.Load<Texture2D> ( "images/office/drawer/sabotage/sabotage_ui0" );
			gfxmessage[1]           = Game.Content.Load<Texture2D> ( "images/office/drawer/sabotage/sabotage_ui1" );
			gfxmessage[2]           = Game.Content.Load<Texture2D> ( "images/office/drawer/sabotage/sabotage_ui2" );
			gfxmessage[3]           = Game.Content.Load<Texture2D> ( "images/office/drawer/sabotage/sabotage_ui3" );
			gfxmessage[4]           = Game.Content.Load<Texture2D> ( "images/office/drawer/sabotage/sabotage_ui4" );
			gfxselection0           = Game.Content.Load<Texture2D> ( "images/office/drawer/sabotage/selection0" );
			gfxselection1           = Game.Content.Load<Texture2D> ( "images/office/drawer/sabotage/selection1" );
		}

		public override void Draw ( GameTime time )
		{
			// Draw only runs after Show has made the component visible, and Show builds strlist
			// and playerlist first, so neither is null here.
			batch.Begin ( SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.LinearClamp,
			              DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale ( 1 ) );

			switch ( state )
			{
				case SabotageState.Duration:
					batch.Draw ( gfxmessage[0], new Vector2 ( 386, 121 ), null, Color.White,
					             0, Vector2.Zero, 1, SpriteEffects.None, 0 );
					// The cursor moves 226 px per column and 45 px per row; for hselection0=1 and
					// vselection0=1 it lands at (657, 392).
					batch.Draw ( gfxselection0, new Vector2 ( 431 + hselection0 * 226, 347 + vselection0 * 45 ), null, Color.White,
					             0, Vector2.Zero, 1, SpriteEffects.None, 0 );
					break;
				case SabotageState.Company:
					batch.Draw ( gfxmessage[1], new Vector2 ( 386, 121 ), null, Color.White,
					             0, Vector2.Zero, 1, SpriteEffects.None, 0 );
					// The frame sits 12 px left of and above the logo it highlights: logos start
					// at 480 and 351, the frame at 468 and 339, and both step 117 px per opponent.
					batch.Draw ( gfxselection1, new Vector2 ( 468 + hselection1 * 117, 339 ), null, Color.White,
					             0, Vector2.Zero, 1, SpriteEffects.None, 0 );

					for ( int i = 0; i < playerlist.Count; i++ )
					{
						batch.Draw ( playerlist[i].gfxcompany, new Vector2 ( 480 + i * 117, 351 ), null, Color.White,
						             0, Vector2.Zero, 1, SpriteEffects.None, 0 );
					}
					break;
				case SabotageState.Target:
					batch.Draw ( gfxmessage[2], new Vector2 ( 386, 121 ), null, Color.White,
					             0, Vector2.Zero, 1, SpriteEffects.None, 0 );
					batch.Draw ( gfxselection1, new Vector2 ( 398 + hselection2 * 122, 339 ), null, Color.White,
					             0, Vector2.Zero, 1, SpriteEffects.None, 0 );
					break;
				case SabotageState.Continent:
					batch.Draw ( gfxmessage[3], new Vector2 ( 386, 121 ), null, Color.White,
					             0, Vector2.Zero, 1, SpriteEffects.None, 0 );
					// Centers the continent name on x=626 by subtracting half its measured width.
					batch.DrawString ( Fonts.GetFont ( 20 ), strcontinents[cselection],
					                   new Vector2 ( 626 - Fonts.GetFont ( 20 ).MeasureString ( strcontinents[cselection] ).X / 2, 380 ), Color.White );
					break;
				case SabotageState.Confirmation:
					batch.Draw ( gfxmessage[4], new Vector2 ( 386, 121 ), null, Color.White,
					             0, Vector2.Zero, 1, SpriteEffects.None, 0 );
					break;
			}

			// The dialogue lines from UpdateStrings are drawn in every step, 25 px apart starting
			// at y=202.
			for ( int i = 0; i < strlist.Count; i++ )
				batch.DrawString ( Fonts.GetFont ( 14 ), strlist[i], new Vector2 ( 406, 202 + i * 25 ), Color.White );

			batch.End ();

			base.Draw ( time );
		}

		public override void Update ( GameTime time )
		{
			// Update only runs while Enabled, so the lock clears only while the dialog is open.
			// The lock lasts until more than 8 OI2.Time units have passed since Lock.
			if ( OI2.Time - tlocked > 8 )
				Unlock ();

			base.Update ( time );
		}

		#region Lock/Unlock

		private void Lock ()
		{
			tlocked                 = OI2.Time;
			locked                  = true;
		}

		private void Unlock ()
		{
			locked                  = false;
		}

		#endregion

		#region Controller

		public void JoyLeftX ( Controller controller, ref float input )
		{
			// Every handler ignores input until Update clears the lock.
			if ( locked )
				return;

			// Only a deflection past the dead zone counts. Lock is called after the switch even in
			// Confirmation, where the stick changes nothing.
			if ( input > Globals.DEAD_ZONE )
			{
				switch ( state )
				{
					case SabotageState.Duration:
						// With values 0 and 1 this toggles the column, so left and right both flip
						// it.
						if ( hselection0 == 0 )
							hselection0++;
						else
							hselection0 = 0;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
					case SabotageState.Company:
						// Wraps forward 0→1→2→0 over the three opponents.
						if ( hselection1 != 2 )
							hselection1++;
						else
							hselection1 = 0;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
					case SabotageState.Target:
						if ( hselection2 != 3 )
							hselection2++;
						else
							hselection2 = 0;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
					case SabotageState.Continent:
						// Wraps 8 back to 0, matching the nine entries in strcontinents.
						if ( cselection == 8 )
							cselection = 0;
						else
							cselection++;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
				}
				Lock ();
			}
			else if ( input < -Globals.DEAD_ZONE )
			{
				// Mirror of the branch above: the same cursors move backward with wrap-around.
				switch ( state )
				{
					case SabotageState.Duration:
						if ( hselection0 == 1 )
							hselection0--;
						else
							hselection0 = 1;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
					case SabotageState.Company:
						if ( hselection1 != 0 )
							hselection1--;
						else
							hselection1 = 2;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
					case SabotageState.Target:
						if ( hselection2 != 0 )
							hselection2--;
						else
							hselection2 = 3;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
					case SabotageState.Continent:
						if ( cselection == 0 )
							cselection = 8;
						else
							cselection--;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
				}
				Lock ();
			}
		}

		public void JoyLeftY ( Controller controller, ref float input )
		{
			if ( locked )
				return;

			if ( input > Globals.DEAD_ZONE )
			{
				// Vertical input only affects the duration grid, whose row toggles between 0 and
				// 1; every other step ignores it but still locks.
				switch ( state )
				{
					case SabotageState.Duration:
						if ( vselection0 == 0 )
							vselection0++;
						else
							vselection0 = 0;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
				}
				Lock();
			}
			else if ( input < -Globals.DEAD_ZONE )
			{
				switch ( state )
				{
					case SabotageState.Duration:
						if ( vselection0 == 1 )
							vselection0--;
						else
							vselection0 = 1;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
				}
				Lock();
			}
		}

		public void DPad ( Controller controller, ref float x, ref float y )
		{
			if ( locked )
				return;

			// Horizontal is tested before vertical, so a diagonal press moves only the column. The
			// four branches repeat the stick logic above.
			if ( x == 1 )
			{
				switch ( state )
				{
					case SabotageState.Duration:
						if ( hselection0 == 0 )
							hselection0++;
						else
							hselection0 = 0;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
					case SabotageState.Company:
						if ( hselection1 != 2 )
							hselection1++;
						else
							hselection1 = 0;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
					case SabotageState.Target:
						if ( hselection2 != 3 )
							hselection2++;
						else
							hselection2 = 0;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
					case SabotageState.Continent:
						if ( cselection == 8 )
							cselection = 0;
						else
							cselection++;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
				}
				Lock();
			}
			else if ( x == -1 )
			{
				switch ( state )
				{
					case SabotageState.Duration:
						if ( hselection0 == 1 )
							hselection0--;
						else
							hselection0 = 1;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
					case SabotageState.Company:
						if ( hselection1 != 0 )
							hselection1--;
						else
							hselection1 = 2;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
					case SabotageState.Target:
						if ( hselection2 != 0 )
							hselection2--;
						else
							hselection2 = 3;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
					case SabotageState.Continent:
						if ( cselection == 0 )
							cselection = 8;
						else
							cselection--;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
				}
				Lock();
			}
			else if ( y == 1 )
			{
				switch ( state )
				{
					case SabotageState.Duration:
						if ( vselection0 == 0 )
							vselection0++;
						else
							vselection0 = 0;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
				}
				Lock();
			}
			else if ( y == -1 )
			{
				switch ( state )
				{
					case SabotageState.Duration:
						if ( vselection0 == 1 )
							vselection0--;
						else
							vselection0 = 1;
						UpdateStrings ();
						Soundbox.Play ( "place" );
						break;
				}
				Lock();
			}
		}

		/// <summary>
		/// Releasing A moves forward one step. UpdateStrings runs after the state change, so the
		/// fields for the new step (victim, target, continent) are filled from the current cursor
		/// even if the player never moves it.
		/// </summary>
		public void A_R ( Controller controller )
		{
			if ( locked )
				return;

			switch ( state )
			{
				case SabotageState.Duration:
					state = SabotageState.Company;
					UpdateStrings ();
					Soundbox.Play ( "typing" );
					break;
				case SabotageState.Company:
					state = SabotageState.Target;
					UpdateStrings ();
					Soundbox.Play ( "typing" );
					break;
				case SabotageState.Target:
					state = SabotageState.Continent;
					UpdateStrings ();
					Soundbox.Play ( "typing" );
					break;
				case SabotageState.Continent:
					state = SabotageState.Confirmation;
					UpdateStrings ();
					Soundbox.Play ( "typing" );
					break;
				// Final step: hides the dialog, then builds the job from the fields that
				// UpdateStrings stored along the way.
				case SabotageState.Confirmation:
					UpdateStrings ();
					Soundbox.Play ( "typing" );
					Hide ();
					SabotageJob job = new SabotageJob ( duration, player, victim, target, continent );
					// A job that ValidateSabotage rejects is reported as already assigned; one
					// that passes validation but fails MakeSabotage is reported as lacking funds.
					if ( player.ValidateSabotage ( job ) )
					{
						if ( player.MakeSabotage ( job ) )
						{
							// On success the callback runs at once; on either failure the message
							// box receives the callback along with this component.
							callback ();
						}
						else
						{
							Messaging.ShowSingle ( IconLeft.Bankrupt, IconRight.Company, "NOT ENOUGH FUNDS",
							                       "TO ENGAGE THE", "TERRORIST.", "OKAY", callback, player, this );
						}
					}
					else
					{
						Messaging.ShowSingle ( IconLeft.Attention, IconRight.Company, "THIS JOB IS",
						                       "ALREADY", "ASSIGNED.", "OKAY", callback, player, this );
					}
					break;
			}
			Lock();
		}

		/// <summary>
		/// Releasing B steps back one step, keeping the cursor positions, so returning forward
		/// shows the earlier choices again.
		/// </summary>
		public void B_R ( Controller controller )
		{
			if ( locked )
				return;

			switch ( state )
			{
				case SabotageState.Duration:
					// Backing out of the first step closes the dialog and runs the callback
					// without creating any job.
					Enabled                 = false;
					Visible                 = false;
					Soundbox.Play ( "fade_out" );
					callback ();
					break;
				case SabotageState.Company:
					state = SabotageState.Duration;
					Soundbox.Play ( "typing" );
					UpdateStrings ();
					break;
				case SabotageState.Target:
					state = SabotageState.Company;
					Soundbox.Play ( "typing" );
					UpdateStrings ();
					break;
				case SabotageState.Continent:
					state = SabotageState.Target;
					Soundbox.Play ( "typing" );
					UpdateStrings ();
					break;
				case SabotageState.Confirmation:
					state = SabotageState.Continent;
					Soundbox.Play ( "typing" );
					UpdateStrings ();
					break;
			}
			Lock();
		}

		/// <summary>
		/// The remaining controller members are empty, so these inputs do nothing while the dialog
		/// has focus.
		/// </summary>
		public void JoyLeft ( Controller controller, ref float x, ref float y ) { }

		public void JoyRight ( Controller controller, ref float x, ref float y ) { }

		public void JoyRightX ( Controller controller, ref float input ) { }

		public void JoyRightY ( Controller controller, ref float input ) { }

		public void TriggerLeft ( Controller controller, ref float input ) { }

		public void TriggerRight ( Controller controller, ref float input ) { }

		public void RB_P ( Controller controller ) { }

		public void RB_R ( Controller controller ) { }

		public void LB_P ( Controller controller ) { }

		public void LB_R ( Controller controller ) { }

		public void A_P ( Controller controller ) { }

		public void B_P ( Controller controller ) { }

		public void X_P ( Controller controller ) { }

		public void X_R ( Controller controller ) { }

		public void Y_P ( Controller controller ) { }

		public void Y_R ( Controller controller ) { }

		public void LSTICK_P ( Controller controller ) { }

		public void LSTICK_R ( Controller controller ) { }

		public void RSTICK_P ( Controller controller ) { }

		public void RSTICK_R ( Controller controller ) { }

		public void BACK_P ( Controller controller ) { }

		public void BACK_R ( Controller controller ) { }

		public void START_P ( Controller controller ) { }

		public void START_R ( Controller controller ) { }

		#endregion
		
		#region Strings
		
		/// <summary>
		/// Rebuilds strlist for the current state and, as a side effect, stores the value chosen in
		/// that state. It fills and returns the same list instance that Draw reads.
		/// </summary>
		private List<string> UpdateStrings ()
		{
			switch ( state )
			{
				case SabotageState.Duration:
					strlist.Clear ();
					strlist.Add ( "FAREWELL: HOW LONG DO YOU NEED" );
					strlist.Add ( "     MY SERVICE?" );
					// The four branches cover the 2x2 grid; anything other than the first three
					// pairs falls through to 4 months.
					if ( hselection0 == 0 && vselection0 == 0 )
					{
						strlist.Add ( "YOU: 1 MONTH" );
						strlist.Add ( "FAREWELL: COSTS YOU $ 200'000." );
						duration = 1;
					}
					else if ( hselection0 == 1 && vselection0 == 0 )
					{
						strlist.Add ( "YOU: 2 MONTHS" );
						strlist.Add ( "FAREWELL: COSTS YOU $ 400'000." );
						duration = 2;
					}
					else if ( hselection0 == 0 && vselection0 == 1 )
					{
						strlist.Add ( "YOU: 3 MONTHS" );
						strlist.Add ( "FAREWELL: COSTS YOU $ 700'000." );
						duration = 3;
					}
					else
					{
						strlist.Add ( "YOU: 4 MONTHS" );
						strlist.Add ( "FAREWELL: COSTS YOU $ 1'000'000." );
						duration = 4;
					}
					break;
				case SabotageState.Company:
					strlist.Clear ();
					strlist.Add ( "FAREWELL: WHO IS THE TARGET?" );
					if ( hselection1 == 0 )
					{
						// Reads playerlist by the cursor index, so up to three opponents must be
						// in the list when the cursor reaches 2.
						victim = playerlist[0];
						strlist.Add ( "YOU: " + Strings.Company2String ( victim.Company ) );
						// The company name is kept separately so the confirmation text can use it
						// without looking up victim again.
						strvictim = Strings.Company2String ( victim.Company );
					}
					else if ( hselection1 == 1 )
					{
						victim = playerlist[1];
						strlist.Add ( "YOU: " + Strings.Company2String ( victim.Company ) );
						strvictim = Strings.Company2String ( victim.Company );
					}
					else
					{
						victim = playerlist[2];
						strlist.Add ( "YOU: " + Strings.Company2String ( victim.Company ) );
						strvictim = Strings.Company2String ( victim.Company );
					}
					break;
				case SabotageState.Target:
					strlist.Clear ();
					strlist.Add ( "FAREWELL: WHAT IS THE TARGET?" );
					if ( hselection2 == 0 )
					{
						strlist.Add ( "YOU: THE OIL TANKS" );
						target = AttackType.Tanks;
						// strtarget holds the name without "THE", because the confirmation line
						// supplies its own "THE".
						strtarget = "OIL TANKS";
					}
					else if ( hselection2 == 1 )
					{
						strlist.Add ( "YOU: THE OIL FIELDS" );
						target = AttackType.Oilfields;
						strtarget = "OIL FIELDS";
					}
					else if ( hselection2 == 2 )
					{
						strlist.Add ( "YOU: THE OIL PRICE" );
						target = AttackType.Prices;
						strtarget = "OIL PRICE";
					}
					else
					{
						strlist.Add ( "YOU: THE OIL DEMAND" );
						target = AttackType.Demands;
						strtarget = "OIL DEMAND";
					}
					break;
				case SabotageState.Continent:
					strlist.Clear ();
					strlist.Add ( "FAREWELL: WHERE IS THE TARGET?" );
					strlist.Add ( "YOU: IN " + strcontinents[cselection] );
					strcontinent = strcontinents[cselection];
					// The cast relies on strcontinents being listed in the same order as the
					// ContinentType numbering, starting from 0.
					continent = (ContinentType) cselection;
					break;
				case SabotageState.Confirmation:
					strlist.Clear ();
					strlist.Add ( "FAREWELL: JUST TO BE SURE. YOU WANT" );
					// Uses only the fields set in earlier steps, so it shows whatever was last
					// chosen on the way forward.
					strlist.Add ( "     ME TO SABOTAGE FOR " + duration + " MONTH(S)" );
					strlist.Add ( "     THE " + strtarget + " IN " + strcontinent );
					strlist.Add ( "     OF " + strvictim + " ? CORRECT?" );
					break;
			}
			
			return strlist;
		}
		
		private void BuildContinentStrings ()
		{
			// Nine names, one per cursor position 0 to 8; the order must match the enum values
			// used in the cast in UpdateStrings.
			strcontinents = new List<string> ( 9 );
			strcontinents.Add ( Strings.Continent2String ( ContinentType.Alaska ) );
			strcontinents.Add ( Strings.Continent2String ( ContinentType.NorthAmerica ) );
			strcontinents.Add ( Strings.Continent2String ( ContinentType.CentralAmerica ) );
			strcontinents.Add ( Strings.Continent2String ( ContinentType.SouthAmerica ) );
			strcontinents.Add ( Strings.Continent2String ( ContinentType.Europe ) );
			strcontinents.Add ( Strings.Continent2String ( ContinentType.Russia ) );
			strcontinents.Add ( Strings.Continent2String ( ContinentType.GolfRegion ) );
			strcontinents.Add ( Strings.Continent2String ( ContinentType.Indochine ) );
			strcontinents.Add ( Strings.Continent2String ( ContinentType.Australia ) );
		}
		
		/// <summary>
		/// Creates a new list holding the text UpdateStrings would produce for the default duration
		/// cell (0,0). Show does not call UpdateStrings, so these lines are what the first frame
		/// shows.
		/// </summary>
		private void BuildChatStrings ()
		{
			strlist = new List<string> ( );
			strlist.Add ( "FAREWELL: HOW LONG DO YOU NEED" );
			strlist.Add ( "     MY SERVICE?" );
			strlist.Add ( "YOU: 1 MONTH" );
			strlist.Add ( "FAREWELL: COSTS YOU $ 200'000." );
		}

		#endregion
		#region Control
		
		/// <summary>
		/// Resets every cursor to 0 and duration to 1 so each opening starts at the first choice.
		/// victim, target and continent are not reset here; they are set when their steps are
		/// entered.
		/// </summary>
		public void Show ( Player player, Callback callback )
		{
			this.player                 = player;
			this.callback               = callback;
			hselection0                 = 0;
			vselection0                 = 0;
			hselection1                 = 0;
			hselection2                 = 0;
			cselection                  = 0;
			// Matches the default grid cell (0,0), so confirming without moving the duration
			// cursor still gives 1 month.
			duration                    = 1;
			Show ();
		}
		
		private void Show ()
		{
			state                   = SabotageState.Duration;
			// Opponents are fetched again on every opening, so the company step reflects the
			// current game.
			playerlist              = OI2.GetOpponentPlayers ();
			BuildChatStrings ();
			// Taking focus routes this player's controller input to the handlers above.
			player.Focus            = this;
			Enabled                 = true;
			Visible                 = true;
			Soundbox.Play ( "fade_in" );
		}
		
		/// <summary>
		/// Hides and disables the dialog without touching focus or running the callback; the
		/// confirmation path handles those afterwards.
		/// </summary>
		private void Hide ()
		{
			Enabled                 = false;
			Visible                 = false;
		}
		
		#endregion
	}
}
