/*
 * Runs one player's office screen as a game component. It draws an office picture chosen by its
 * type with one small looping animation, plus the frame, the company, cash and date texts, a
 * highlight on the selected spot and a control strip. Stick and pad input moves the selection
 * around a fixed set of seven spots, and releasing A opens the matching view, passing Show as the
 * callback that brings the office back. A short input lock is set after each handled press and
 * cleared in Update, so one push moves one step. ShowNextMonth starts each month and raises the
 * bankruptcy, debt or win messages.
 */
#region ###  NAMESPACES  #######################################################

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

#endregion

namespace OI2
{
	#region ###  DELEGATES  ########################################################
	
	#endregion
	#region ###  ENUMERATORS  ######################################################
	
	#endregion
	/// <summary>
	/// Joins the game's components when constructed but starts disabled and hidden. Show turns
	/// Update and Draw on; Hide turns them off again without releasing anything.
	/// </summary>
	public class Office : DrawableGameComponent, IControllable
	{
		#region ###  VARIABLES (PRIVATE)  #############################################
		
		private SpriteBatch batch;
		private Texture2D gfxframe;
		private Texture2D gfxoffice;
		private Texture2D gfxsfx;
		private Texture2D gfxwindow;
		private Texture2D gfxplane;
		private Texture2D gfxscreen;
		private Texture2D gfxnewton;
		private Texture2D gfxspider;
		private Texture2D gfxspiderline;
		/// <summary>
		/// Two highlight shapes: index 0 serves the six side spots, index 1 only the calendar spot.
		/// </summary>
		private Texture2D[] gfxselection;
		/// <summary>
		/// Control strips: 0 is the normal one, 1 the back prompt while an inner window is open, 2
		/// the purchase prompt in trial mode. Draw picks exactly one of them each frame.
		/// </summary>
		private Texture2D[] gfxcontrols;

		/// <summary>
		/// Plane offset in pixels. It grows by 0.5 per Update while flying, up to 750, which moves
		/// the plane from x 977 left to 227.
		/// </summary>
		private float planeanim;
		/// <summary>
		/// Screen frame index, cycling 0 to 10.
		/// </summary>
		private int screenanim;
		/// <summary>
		/// Newton frame index, cycling 0 to 20.
		/// </summary>
		private int newtonanim;
		/// <summary>
		/// Spider leg frame index, cycling 0 to 3.
		/// </summary>
		private int spideranim;
		/// <summary>
		/// These four values are periods, not durations. A phase starts on an Update where OI2.Time
		/// is a multiple of the value, so after a new value is picked the next start can come
		/// sooner than the value suggests.
		/// </summary>
		private int planetime = 600;
		private int tnextscreen = 300;
		private int spideruptime = 1200;
		private int spiderdowntime = 600;
		/// <summary>
		/// X is the left edge and Y the top of the spider sprite. Z holds the drop length picked
		/// when the spider appears, not a depth.
		/// </summary>
		private Vector3 spiderposition;
		private PlaneState planestate;
		private SpiderState spiderstate;

		private Player player;
		private OfficeState state;
		private OfficeType type;
		/// <summary>
		/// Counts Update calls down to zero after Show. A_R is ignored until it reaches zero, so 60
		/// updates pass before an item can be opened.
		/// </summary>
		private int wait;
		/// <summary>
		/// Lock length in OI2.Time units. Update unlocks once more than this has passed since
		/// tlocked.
		/// </summary>
		private int dlocked;
		private int tlocked;
		private bool locked = false;
		/// <summary>
		/// True while Briefcase, Drawer or Telephone is open over the office. It switches the
		/// control strip to the back prompt, and Show clears it.
		/// </summary>
		private bool isinnerwin = false;

		/// <summary>
		/// Draw only reads these cached texts. They change only through UpdateStrings and
		/// SetActionString, so changes to player data appear only after one of those runs.
		/// </summary>
		private string strcompany = "";
		private string strcapital = "";
		private string straction = "";
		private string strmonth = "";
		private string strday = "";

		#endregion
		#region ###  CONSTRUCTORS  #####################################################
		
		/// <summary>
		/// Sets the shared master volume to 6 on every construction, which also picks the volume
		/// frame Draw shows. Adding the component to Components is what brings LoadContent; it
		/// stays inactive until Show.
		/// </summary>
		public Office(OfficeType type, Player player) : base(OI2.Game)
		{
			this.type = type;
			this.player = player;
			Soundbox.MasterVolume = 6;

			base.Enabled = false;
			base.Visible = false;
			base.DrawOrder = 0;
			OI2.Game.Components.Add(this);
		}
		
		#endregion
		#region ###  INITIALISATION Methods  ##########################################
		
		/// <summary>
		/// Loads the frame, volume strip, highlights and control strips shared by all offices, then
		/// the type-specific textures through LoadOffice.
		/// </summary>
		protected override void LoadContent()
		{
			batch = new SpriteBatch(GraphicsDevice);
			gfxframe = OI2.Game.Content.Load<Texture2D>("images/office/office_ui");
			gfxsfx = OI2.Game.Content.Load<Texture2D>("images/office/sfx");
			gfxselection = new Texture2D[2];
			gfxselection[0] = OI2.Game.Content.Load<Texture2D>("images/office/cselection1");
			gfxselection[1] = OI2.Game.Content.Load<Texture2D>("images/office/cselection2");
			gfxcontrols = new Texture2D[3];
			gfxcontrols[0] = OI2.Game.Content.Load<Texture2D>("images/office/controls/controls_office");
			gfxcontrols[1] = OI2.Game.Content.Load<Texture2D>("images/office/controls/controls_office_back");
			gfxcontrols[2] = OI2.Game.Content.Load<Texture2D>("images/office/controls/controls_office_purchase");

			LoadOffice();
		}

		/// <summary>
		/// Loads only the decoration textures for the current type and leaves the others null. Draw
		/// and Update switch on the same type, so changing Type through its setter after loading
		/// would select textures that were never loaded.
		/// </summary>
		private void LoadOffice()
		{
			switch (type)
			{
				case OfficeType.TypeA:
					// Loading maple-tree office
					gfxoffice = OI2.Game.Content.Load<Texture2D>("images/office/offices/office_0");
					gfxwindow = OI2.Game.Content.Load<Texture2D>("images/office/offices/office_0_window");
					gfxplane = OI2.Game.Content.Load<Texture2D>("images/office/offices/office_0_plane");
					break;

				case OfficeType.TypeB:
					// Loading pinewood office
					gfxoffice = OI2.Game.Content.Load<Texture2D>("images/office/offices/office_1");
					gfxscreen = OI2.Game.Content.Load<Texture2D>("images/office/offices/office_1_screen");
					break;

				case OfficeType.TypeC:
					// Loading walnut tree office
					gfxoffice = OI2.Game.Content.Load<Texture2D>("images/office/offices/office_2");
					gfxnewton = OI2.Game.Content.Load<Texture2D>("images/office/offices/office_2_newton");
					break;

				case OfficeType.TypeD:
					// Loading glass office
					gfxoffice = OI2.Game.Content.Load<Texture2D>("images/office/offices/office_3");
					gfxspider = OI2.Game.Content.Load<Texture2D>("images/office/offices/office_3_spider");
					// The spider's thread is drawn by stretching this texture, so its drawn height
					// comes from the scale given in Draw.
					gfxspiderline = OI2.Game.Content.Load<Texture2D>("images/pixel");
					break;
			}
		}
		
		#endregion
		#region ###  TICK Methods  ####################################################

		/// <summary>
		/// Default lock of 8 time units; the input handlers call this after a handled press.
		/// </summary>
		private void Lock()
		{
			dlocked = 8;
			tlocked = OI2.Time;
			locked = true;
		}

		/// <summary>
		/// Same as Lock, but with a length chosen by the caller.
		/// </summary>
		private void Lock(int delta)
		{
			dlocked = delta;
			tlocked = OI2.Time;
			locked = true;
		}

		/// <summary>
		/// Only clears the flag. Update calls this on every tick once the lock span has passed.
		/// </summary>
		private void Unlock()
		{
			locked = false;
		}

		/// <summary>
		/// Draws every sprite at layer depth 0 under BackToFront sorting with a unit scale matrix.
		/// The calls run in this order: office, decoration, frame, logo, texts, highlight, control
		/// strip, volume.
		/// </summary>
		public override void Draw(GameTime time)
		{
			batch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1.0F));

			batch.Draw(gfxoffice, new Vector2(277, 116), null, Color.White, 0.0F, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0F);
		
			switch (type)
			{
				case OfficeType.TypeA:
					// Plane x runs from 977 at planeanim 0 to 227 at 750, and the window is drawn
					// after the plane.
					batch.Draw(gfxplane, new Vector2(977-planeanim, 277), null, Color.White, 0.0F, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0F);
					batch.Draw(gfxwindow, new Vector2(277, 269), null, Color.White, 0.0F, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0F);
					break;

				case OfficeType.TypeB:
					// Frames are 40 by 40 in one strip, so screenanim 10 reads x 400 to 440.
					batch.Draw(gfxscreen, new Vector2(839, 305), new Rectangle(screenanim * 40, 0, 40, 40), Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
					break;

				case OfficeType.TypeC:
					// Frames are 105 by 79, so newtonanim 20 reads from x 2100.
					batch.Draw(gfxnewton, new Vector2(604, 294), new Rectangle(newtonanim * 105, 0, 105, 79), Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
					break;

				case OfficeType.TypeD:
					// Nothing is drawn while the spider waits, because spiderposition still holds
					// the values from its last run.
					if (spiderstate != SpiderState.Waiting)
					{
						// The thread starts at y 96 and is scaled vertically by Y minus 85. With Y
						// at 185 it is stretched 100 times, and at the first Down tick, with Y at
						// 85, it has no height.
						batch.Draw(gfxspiderline, new Vector2(spiderposition.X + 13, 96), null, Color.Black, 0, Vector2.Zero, new Vector2(1, -85 + spiderposition.Y), SpriteEffects.None, 0.0F);
						// Frames are 30 by 30, and spideranim picks one of four.
						batch.Draw(gfxspider, new Vector2(spiderposition.X, spiderposition.Y), new Rectangle(spideranim * 30, 0, 30, 30), Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0F);
					}
					break;
			}

			// Drawing frame
			batch.Draw(gfxframe, Vector2.Zero, null, Color.White, 0.0F, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0F);

			// Drawing company logo
			batch.Draw(player.gfxcompany, new Vector2(911, 510), null, Color.White, 0.0F, Vector2.Zero, new Vector2(1.01149F), SpriteEffects.None, 0.0F);

			// Drawing strings
			batch.DrawString(Fonts.GetFont(24), strcompany, new Vector2(640 - Fonts.GetFont(24).MeasureString(strcompany).X / 2, 519), Color.White);
			// Centring: x is 640 minus half the measured width, so a text 200 pixels wide starts
			// at 540. The company name above uses the same rule with the larger font.
			batch.DrawString(Fonts.GetFont(22), strcapital, new Vector2(640 - Fonts.GetFont(22).MeasureString(strcapital).X / 2, 552), Color.White);
			batch.DrawString(Fonts.GetFont(22), straction, new Vector2(156, 78), Color.White);
			// Day and month are centred on x 325 the same way.
			batch.DrawString(Fonts.GetFont(24), strday, new Vector2(325 - Fonts.GetFont(24).MeasureString(strday).X / 2, 530), Color.White);
			batch.DrawString(Fonts.GetFont(18), strmonth, new Vector2(325 - Fonts.GetFont(18).MeasureString(strmonth).X / 2, 558), Color.White);

			// Drawing selection
			switch (state)
			{
				case OfficeState.Briefcase:
					// Highlight positions form two columns of three spots at x 135 and x 1010, at
					// y near 111, 278 and 443. Only the calendar uses the second shape.
					batch.Draw(gfxselection[0], new Vector2(135, 111), null, Color.White, 0.0F, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0F);
					break;

				case OfficeState.Telephone:
					batch.Draw(gfxselection[0], new Vector2(135, 278), null, Color.White, 0.0F, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0F);
					break;

				case OfficeState.Drawer:
					batch.Draw(gfxselection[0], new Vector2(135, 443), null, Color.White, 0.0F, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0F);
					break;

				case OfficeState.Worldmap:
					batch.Draw(gfxselection[0], new Vector2(1010, 112), null, Color.White, 0.0F, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0F);
					break;

				case OfficeState.Computer:
					batch.Draw(gfxselection[0], new Vector2(1010, 277), null, Color.White, 0.0F, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0F);
					break;

				case OfficeState.Newspaper:
					batch.Draw(gfxselection[0], new Vector2(1010, 443), null, Color.White, 0.0F, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0F);
					break;

				case OfficeState.Calendar:
					batch.Draw(gfxselection[1], new Vector2(272, 502), null, Color.White, 0.0F, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0F);
					break;
			}

			// Drawing controls
			if (isinnerwin)
			{
				batch.Draw(gfxcontrols[1], new Vector2(410, 605), null, Color.White, 0.0F, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0F);
			}
			else if (Guide.IsTrialMode)
			{
				batch.Draw(gfxcontrols[2], new Vector2(410, 605), null, Color.White, 0.0F, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0F);
			}
			else
			{
				batch.Draw(gfxcontrols[0], new Vector2(410, 605), null, Color.White, 0.0F, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0F);
			}
			

			// Drawing volume control
			batch.Draw(gfxsfx, new Vector2(204, 612), new Rectangle(Soundbox.MasterVolume * 60, 0, 60, 27), Color.White, 0.0F, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.0F);

			// The volume strip drawn just above takes its 60-pixel frame from
			// Soundbox.MasterVolume, so volume 6 reads x 360 to 420. End then submits the sorted
			// batch.
			batch.End();

			base.Draw(time);
		}
		
		/// <summary>
		/// Runs once per frame while enabled. It expires the input lock, counts down wait, advances
		/// the one animation for this office type, then handles the debug view.
		/// </summary>
		public override void Update(GameTime time)
		{
			// Tick unlocking
			if (OI2.Time - tlocked > dlocked)
			{
				// Example: locked at time 100 with the default length 8, the lock holds through
				// time 108 and clears at 109.
				Unlock();
			}

			// Wait hiding tick
			if (wait > 0)
			{
				// wait stops at zero, and A_R requires exactly zero.
				wait--;
			}
		
			// Go thru office-checking element-case
			switch (type)
			{
				case OfficeType.TypeA:
					// Plane
					switch (planestate)
					{
						case PlaneState.Waiting:
							// Fires only on a tick that is a multiple of planetime, so the first
							// flight starts on a multiple of 600.
							if (OI2.Time % planetime == 0)
							{
								planestate = PlaneState.Flying;
							}
							break;

						case PlaneState.Flying:
							if (planeanim < 750)
							{
								// At 0.5 per update, the full 750-pixel crossing takes 1500
								// updates.
								planeanim += 0.5f;
							}
							else
							{
								// reinitializate
								planeanim = 0;
								// The next period is a multiple of 100 chosen by RandomBetween(6,
								// 15).
								planetime = Tools.RandomBetween(6, 15) * 100;
								planestate = PlaneState.Waiting;
							}
							break;
					}
					break;
		
				case OfficeType.TypeB:
					// The modulo runs against a period that changes on each hit, so the gap to the
					// next frame is not tnextscreen itself. For example, a hit at time 900 with a
					// new value of 400 next fires at 1200.
					if (OI2.Time % tnextscreen == 0)
					{
						// Cycles through eleven frames, 0 to 10, then wraps.
						if (screenanim < 10)
						{
							screenanim++;
						}
						else
						{
							screenanim = 0;
						}

						tnextscreen = Tools.RandomBetween(300, 600);
					}
					break;

				case OfficeType.TypeC:
					// Advances one frame every 4 ticks through 0 to 20, so a full swing takes 84
					// ticks.
					if (OI2.Time % 4 == 0)
					{
						if (newtonanim < 20)
						{
							newtonanim++;
						}
						else
						{
							newtonanim = 0;
						}

						// Game sound
						if (newtonanim == 3 || newtonanim == 15)
						{
							// The click plays on frames 3 and 15, twice per cycle.
							Soundbox.Play("newton_click", 0.45f, 0, 0); 
						}
					}
					break;

				case OfficeType.TypeD:
					
					// animation switch
					switch (spiderstate)
					{
						case SpiderState.Waiting:
							// On a hit, the spider gets a new column between 350 and 650, a drop
							// length between 80 and 180 kept in Z, and its top at 85.
							if (OI2.Time % spideruptime == 0)
							{
								// new random attributes
								spiderposition.X = Tools.RandomBetween(350, 650);
								spiderposition.Z = Tools.RandomBetween(80, 180);		// just store animation-time here
								spiderposition.Y = 85;

								// switch to next phase
								spiderstate = SpiderState.Down;
							}
							break;

						case SpiderState.Down:
							// Descends one pixel per update until Y reaches 85 plus the drop
							// length, for example 165 for a drop of 80.
							if (spiderposition.Y < 85 + spiderposition.Z)
							{
								spiderposition.Y++;
							}
							else
							{
								spiderstate = SpiderState.Moving;
							}
							break;

						case SpiderState.Moving:
							// While the spider hangs, its legs cycle through four frames, one step
							// every 7 ticks.
							if (OI2.Time % 7 == 0)
							{
								if (spideranim < 3)
								{
									spideranim++;
								}
								else
								{
									spideranim = 0;
								}
							}

							// Climbs on the next multiple of spiderdowntime and picks a new one, a
							// multiple of 100 from RandomBetween(3, 6).
							if (OI2.Time % spiderdowntime == 0)
							{
								spiderstate = SpiderState.Up;
								spiderdowntime = Tools.RandomBetween(3, 6) * 100;
							}
							break;

						case SpiderState.Up:
							// Climbs one pixel per update and stops at 96, not 85, then waits for
							// a multiple of the new spideruptime.
							if (spiderposition.Y > 96)
							{
								spiderposition.Y--;
							}
							else
							{
								spiderstate = SpiderState.Waiting;
								spideruptime = Tools.RandomBetween(9, 16) * 100;
							}
							break;
					}
					break;
			}

			// While debug is on, the goals debug view shows as long as the first pad's Back button
			// is held and is hidden on every other update.
			if (OI2.isdebug)
			{
				if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
				{
					OI2.Goals.ShowDebug();
				}
				else
				{
					OI2.Goals.HideDebug();
				}
			}

			base.Update(time);
		}
		
		#endregion
		#region ###  CONTROLLER Methods  ######################################################
		
		/// <summary>
		/// For the six side spots, right and left both swap between the two columns. Along the
		/// bottom row, Drawer, Calendar and Newspaper form a ring: right goes Drawer to Calendar to
		/// Newspaper to Drawer, and left goes the reverse way. Any push beyond the dead zone
		/// refreshes the label and locks input for 8 units.
		/// </summary>
		public void JoyLeftX(Controller controller, ref float input)
		{
			if (!locked)
			{
				if (input > Globals.DEAD_ZONE) {
					// Move right
					switch (state)
					{
						case OfficeState.Briefcase:
							state = OfficeState.Worldmap;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Telephone:
							state = OfficeState.Computer;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Drawer:
							state = OfficeState.Calendar;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Worldmap:
							state = OfficeState.Briefcase;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Computer:
							state = OfficeState.Telephone;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Newspaper:
							state = OfficeState.Drawer;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Calendar:
							state = OfficeState.Newspaper;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;
					}

					// Passing null makes SetActionString derive the label from the new state.
					SetActionString(null);
					Lock();
				
				} else if (input < -Globals.DEAD_ZONE) {
					// Move left
					switch (state)
					{
						case OfficeState.Briefcase:
							state = OfficeState.Worldmap;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Telephone:
							state = OfficeState.Computer;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Drawer:
							state = OfficeState.Newspaper;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Worldmap:
							state = OfficeState.Briefcase;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Computer:
							state = OfficeState.Telephone;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Newspaper:
							state = OfficeState.Calendar;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Calendar:
							state = OfficeState.Drawer;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;
					}

					SetActionString(null);
					Lock();
				}
			}
		}

		/// <summary>
		/// Down and up cycle within a column of three, wrapping at the ends. The calendar has no
		/// vertical neighbour, so a vertical push there keeps the selection and plays no sound, yet
		/// still refreshes the label and locks.
		/// </summary>
		public void JoyLeftY(Controller controller, ref float input)
		{
			if (!locked)
			{
				// Y axis is inversed
				if (input > Globals.DEAD_ZONE) {
					// Move down
					switch (state)
					{
						case OfficeState.Briefcase:
							state = OfficeState.Telephone;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Telephone:
							state = OfficeState.Drawer;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Drawer:
							state = OfficeState.Briefcase;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Worldmap:
							state = OfficeState.Computer;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Computer:
							state = OfficeState.Newspaper;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Newspaper:
							state = OfficeState.Worldmap;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;
					}

					SetActionString(null);
					Lock();
				
				} else if (input < -Globals.DEAD_ZONE) {
					// Move up
					switch (state)
					{
						case OfficeState.Briefcase:
							state = OfficeState.Drawer;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Telephone:
							state = OfficeState.Briefcase;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Drawer:
							state = OfficeState.Telephone;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Worldmap:
							state = OfficeState.Newspaper;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Computer:
							state = OfficeState.Worldmap;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Newspaper:
							state = OfficeState.Computer;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;
					}

					SetActionString(null);
					Lock();
				}
			}
		}

		/// <summary>
		/// Applies the same moves as the stick handlers, but only for exact values of 1 or -1. x is
		/// checked before y, so a diagonal press moves horizontally only.
		/// </summary>
		public void DPad(Controller controller, ref float x, ref float y)
		{
			if (!locked)
			{
				if (x == 1)
				{
					// Move right
					switch (state)
					{
						case OfficeState.Briefcase:
							state = OfficeState.Worldmap;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Telephone:
							state = OfficeState.Computer;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Drawer:
							state = OfficeState.Calendar;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Worldmap:
							state = OfficeState.Briefcase;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Computer:
							state = OfficeState.Telephone;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Newspaper:
							state = OfficeState.Drawer;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Calendar:
							state = OfficeState.Newspaper;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;
					}

					SetActionString(null);
					Lock();
				}
				else if (x == -1)
				{
					// Move left
					switch (state)
					{
						case OfficeState.Briefcase:
							state = OfficeState.Worldmap;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Telephone:
							state = OfficeState.Computer;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Drawer:
							state = OfficeState.Newspaper;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Worldmap:
							state = OfficeState.Briefcase;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Computer:
							state = OfficeState.Telephone;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Newspaper:
							state = OfficeState.Calendar;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Calendar:
							state = OfficeState.Drawer;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;
					}

					SetActionString(null);
					Lock();
				}
				else if (y == 1)
				{
					// Move down
					switch (state)
					{
						case OfficeState.Briefcase:
							state = OfficeState.Telephone;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Telephone:
							state = OfficeState.Drawer;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Drawer:
							state = OfficeState.Briefcase;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Worldmap:
							state = OfficeState.Computer;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Computer:
							state = OfficeState.Newspaper;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Newspaper:
							state = OfficeState.Worldmap;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;
					}

					SetActionString(null);
					Lock();
				}
				else if (y == -1)
				{
					// Move up
					switch (state)
					{
						case OfficeState.Briefcase:
							state = OfficeState.Drawer;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Telephone:
							state = OfficeState.Briefcase;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Drawer:
							state = OfficeState.Telephone;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Worldmap:
							state = OfficeState.Newspaper;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Computer:
							state = OfficeState.Worldmap;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;

						case OfficeState.Newspaper:
							state = OfficeState.Computer;
							Soundbox.Play("place", 1.0F, 0, 0);
							break;
					}

					SetActionString(null);
					Lock();
				}
			}
		}
		
		/// <summary>
		/// Needs both no lock and wait at zero. Briefcase, Telephone and Drawer open at once over
		/// the office; Worldmap, Computer and Newspaper go through a brightness fade whose callback
		/// opens them; the calendar asks for confirmation first. The lock is set whatever was
		/// chosen.
		/// </summary>
		public void A_R(Controller controller)
		{
			if (!locked && wait == 0)
			{
				switch (state)
				{
					case OfficeState.Briefcase:
						ShowBriefcase();
						break;

					case OfficeState.Telephone:
						ShowTelephone();
						break;

					case OfficeState.Drawer:
						ShowDrawer();
						break;

					case OfficeState.Worldmap:
						OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowWorldmap), null, Globals.BLEND_FACTOR_MEDIUM);
						break;

					case OfficeState.Computer:
						OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowComputer), null, Globals.BLEND_FACTOR_MEDIUM);
						break;

					case OfficeState.Newspaper:
						OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowNewspaper), null, Globals.BLEND_FACTOR_MEDIUM);
						break;

					case OfficeState.Calendar:
						// AskForFinish receives the chosen button index and finishes the month
						// only for 1.
						Messaging.ShowDouble(IconLeft.Question, IconRight.Company, "DO YOU REALLY", "WANT TO FINISH", "THE MONTH ?", "NO", "YES", new CallbackInt(AskForFinish), player, this);
						break;
				}

				Lock();
			}
		}
		
		public void Y_R(Controller controller)
		{
			if (!locked)
			{
				// TellFriend gets the index of the pad that was pressed, and the sound plays
				// before the lock is set.
				Tools.TellFriend(controller.Index);
				Soundbox.Play("place", 1.0F, 0, 0);
				Lock();
			}
		}
		
		public void X_R(Controller controller)
		{
			if (!locked)
			{
				// Any exception from Purchase is caught and dropped. In that case Lock is not
				// reached and input stays free.
				try
				{
					Tools.Purchase(controller.Index);
					Lock();
				}
				catch
				{
				
				}
			}
		}

		public void START_R(Controller controller)
		{
			if (!locked)
			{
				// Through MainMenuResultTriple, result 1 starts the tutorial video and result 2
				// asks about exiting; other results do nothing.
				Messaging.ShowTriple(IconLeft.Question, IconRight.Company, "", "MAIN MENU", "", "CONTINUE", "VIDEO TUTORIAL", "EXIT GAME", new CallbackInt(MainMenuResultTriple), player, this);
				Lock();
			}
		}

		#region ###  EMPTY Methods  ######################################################

		/// <summary>
		/// This screen does not react to these inputs; every action above fires from a release
		/// handler.
		/// </summary>
		public void JoyLeft(Controller controller, ref float x, ref float y) {	
		}

		public void JoyRight(Controller controller, ref float x, ref float y) {	
		}

		public void JoyRightX(Controller controller, ref float input)	{	
		}

		public void JoyRightY(Controller controller, ref float input) {	
		}

		public void TriggerLeft(Controller controller, ref float input) {	
		}

		public void TriggerRight(Controller controller,ref float input) {	
		}

		public void RB_P(Controller controller) {
		}

		public void RB_R(Controller controller) {
		}

		public void LB_P(Controller controller) {
		}

		public void LB_R(Controller controller) {
		}

		public void A_P(Controller controller) {
		}

		public void B_P(Controller controller) {
		}

		public void B_R(Controller controller) {
		}

		public void X_P(Controller controller) {
		}					

		public void Y_P(Controller controller) {	
		}

		public void LSTICK_P(Controller controller) {	
		}

		public void LSTICK_R(Controller controller) {	
		}

		public void RSTICK_P(Controller controller) {	
		}

		public void RSTICK_R(Controller controller) {	
		}

		public void BACK_P(Controller controller) {	
		}

		public void BACK_R(Controller controller) {	
		}

		public void START_P(Controller controller) {	
		}

		#endregion
		
		#endregion
		#region ###  PRIVATE Methods  #################################################

		/// <summary>
		/// Resets the player's computer view and puts the selection back on the briefcase. The
		/// label is not refreshed here, so it changes on the next Show or move.
		/// </summary>
		public void ResetState()
		{
			player.Computer.ResetState();
			state = OfficeState.Briefcase;
		}

		/// <summary>
		/// Briefcase and Drawer open without hiding the office or calling AddDay. Their window
		/// returns through Show, which clears isinnerwin.
		/// </summary>
		private void ShowBriefcase()
		{
			isinnerwin = true;
			player.Briefcase.Show(Show);
		}

		private void ShowDrawer()
		{
			isinnerwin = true;
			player.Drawer.Show(Show);
		}
				
		/// <summary>
		/// Runs as the fade callback. If AddDay returns false, the office hides and the map opens.
		/// If it returns true, the office stays and the month-over message appears.
		/// </summary>
		private void ShowWorldmap()
		{
			if (!player.AddDay())
			{
				Hide();
				Player.Worldmap.Show(MapType.Information, player, Show);
			}
			else
			{
				ShowMonthOverMessage();
			}

		}

		/// <summary>
		/// Same AddDay rule as ShowWorldmap, applied to the computer view.
		/// </summary>
		private void ShowComputer()
		{
			if (!player.AddDay())
			{
				Hide();
				player.Computer.Show(Show);
			}
			else
			{
				ShowMonthOverMessage();
			}
		}

		/// <summary>
		/// The newspaper skips AddDay. It hides the office and returns through Show.
		/// </summary>
		private void ShowNewspaper()
		{
			Hide();
			Player.Newspaper.Show(player, Show);
		}

		/// <summary>
		/// Hides the office only if it is visible, then opens the goals screen in won mode;
		/// ShowLostScreen does the same in lost mode.
		/// </summary>
		public void ShowWonScreen()
		{
			if (Visible)
			{
				Hide();
			}
			OI2.Goals.Show(player, GoalsType.Won);
		}

		public void ShowLostScreen()
		{
			if (Visible)
			{
				Hide();
			}
			OI2.Goals.Show(player, GoalsType.Lost);
		}

		/// <summary>
		/// AddDay runs before the message check, so it runs even when there are no messages. With
		/// messages, the telephone opens over the office; otherwise a single notice appears.
		/// </summary>
		private void ShowTelephone()
		{	
			if (!player.AddDay())
			{
				if (player.Telephone.AreMessagesAvailable)
				{
					isinnerwin = true;
					player.Telephone.Show(Show);
				}
				else
				{
					Messaging.ShowSingle(IconLeft.Attention, IconRight.Company, "CURRENTLY", "NO MESSAGE", "AVAILABLE.", "OKAY", null, player, this);
				}
			}
			else
			{
				ShowMonthOverMessage();
			}
		}
		
		/// <summary>
		/// Callbacks for the bankruptcy messages: fade, then switch to the won or lost goals
		/// screen.
		/// </summary>
		private void BankruptResultWon()
		{
			OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowWonScreen), null, Globals.BLEND_FACTOR_MEDIUM);
		}

		private void BankruptResultLost()
		{
			OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowLostScreen), null, Globals.BLEND_FACTOR_MEDIUM);
		}

		/// <summary>
		/// Button index 1 finishes the month; any other answer leaves the office as it is.
		/// </summary>
		private void AskForFinish(int result)
		{
			if (result == 1)
			{
				player.FinishMonth();
			}
		}

		/// <summary>
		/// Null or empty text picks the label for the current selection. Any other text is shown as
		/// given until the next move or Show.
		/// </summary>
		public void SetActionString(string action)
		{
			if (action == null || action == "")
			{
				switch (state)
				{
					case OfficeState.Briefcase:
						straction = "FIREFIGHTING";
						break;

					case OfficeState.Telephone:
						straction = "MESSAGES";
						break;

					case OfficeState.Drawer:
						straction = "ACTIONS";
						break;

					case OfficeState.Worldmap:
						straction = "OVERVIEW";
						break;

					case OfficeState.Computer:
						straction = "COMPUTER";
						break;

					case OfficeState.Newspaper:
						straction = "NEWSPAPER";
						break;

					case OfficeState.Calendar:
						straction = "FINISH GAME TURN";
						break;
				}
			}
			else
			{
				straction = action;
			}
		}

		/// <summary>
		/// Copies company, cash, month and day from the player into the cached texts. Call it after
		/// player data changes, or Draw keeps showing the old values.
		/// </summary>
		public void UpdateStrings()
		{
			strcompany = Strings.Company2String(player.Company);
			strcapital = Strings.Cash2StringF(player.Cash);
			strmonth = Strings.Month2String(player.Month);
			strday = player.Day.ToString();
		}

		/// <summary>
		/// Index 1 opens the exit confirmation.
		/// </summary>
		private void MainMenuResultDouble(int result)
		{
			if (result == 1)
			{
				Messaging.ShowDouble(IconLeft.Question, IconRight.Company, "DO YOU REALLY", "WANT TO EXIT", "OIL MAGNATE ?", "NO", "YES", new CallbackInt(ExitGameResult), player, this);
			}
		}

		private void MainMenuResultTriple(int result)
		{
			switch (result)
			{
				case 1:
					OI2.VideoPlayer.Play(TutorialStopped);
					break;

				case 2:
					Messaging.ShowDouble(IconLeft.Question, IconRight.Company, "DO YOU REALLY", "WANT TO EXIT", "OIL MAGNATE ?", "NO", "YES", new CallbackInt(ExitGameResult), player, this);
					break;
			}
		}
		
		/// <summary>
		/// Index 1 fades to the player setup screen.
		/// </summary>
		private void NewGameResult(int result)
		{
			if (result == 1)
			{
				OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowPlayerSetup), null, Globals.BLEND_FACTOR_MEDIUM);
			}
		}

		/// <summary>
		/// Index 1 fades out, with the game's Exit as the fade callback.
		/// </summary>
		private void ExitGameResult(int result)
		{
			if (result == 1)
			{
				OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(OI2.Game.Exit), null, Globals.BLEND_FACTOR_MEDIUM);
			}
		}

		/// <summary>
		/// Hides the office and clears the player's focus, then calls the static Player.Deconstruct
		/// before opening setup with the player's index.
		/// </summary>
		private void ShowPlayerSetup()
		{
			Hide();

			// deconstruct player
			player.Focus = null;
			Player.Deconstruct();

			// Go to the player setup menu
			OI2.PlayerSetup.Show(player.Index);
		}

		/// <summary>
		/// When the tutorial stops, focus returns to this office through the current player.
		/// </summary>
		private void TutorialStopped()
		{
			OI2.CurrentPlayer.Focus = this;
		}

		#endregion
		#region ###  PROPERTIES  ######################################################
		
		public OfficeState State
		{
			get { return state; }
			set { state = value; }
		}

		public OfficeType Type
		{
			get { return type; }
			set { type = value; }
		}

		/// <summary>
		/// Starts the month and shows the office, then decides which message to raise. With one
		/// human, a win message appears when all others are bankrupt; otherwise a human who is not
		/// bankrupt loses after three ruined months or gets a debt warning after one or two. With
		/// several humans, the win and warning cases match, but a new bankruptcy ends the game only
		/// when the other humans are bankrupt too; otherwise the month is skipped. CPU players get
		/// no message.
		/// </summary>
		public void ShowNextMonth()
		{
			player.StartMonth();
			Show();

			if (OI2.CountHumanPlayers() == 1)
			{
				if (!OI2.AreAllOthersBankrupted())
				{
					if (!player.IsBankrupt && !player.IsCPU)
					{
						// Three ruined months are checked first, so the warning appears only for
						// one or two.
						if (player.AreLastMonthsRuined(3))
						{
							player.Bankrupt();
							Messaging.ShowSingleWait(IconLeft.Bankrupt, IconRight.Company, "YOUR COMPANY", "IS BANKRUPT.", "YOU HAVE LOST !", "OKAY", new Callback(BankruptResultLost), player, this);
						}
						else if (player.AreLastMonthsRuined(1) || player.AreLastMonthsRuined(2))
						{
							Messaging.ShowSingleWait(IconLeft.Attention, IconRight.Company, "LEVEL OF DEBT", "IS TOO HIGH.", "ACTION REQUIRED !", "OKAY", null, player, this);
						}
					}
				}
				else
				{
					Messaging.ShowSingleWait(IconLeft.Info, IconRight.Company, "ALL OTHER PLAYERS", "ARE BANKRUPTED.", "YOU WON !", "OKAY", new Callback(BankruptResultWon), player, this);
				}
			}
			else
			{
				if (!OI2.AreAllOthersBankrupted())
				{
					if (!player.IsCPU)
					{
						if (!player.IsBankrupt)
						{
							if (player.AreLastMonthsRuined(3))
							{
								player.Bankrupt();
								if (OI2.AreAllOtherHumansBankrupted())
								{
									Messaging.ShowSingleWait(IconLeft.Bankrupt, IconRight.Company, "YOUR COMPANY", "IS BANKRUPT.", "YOU HAVE LOST !", "OKAY", new Callback(BankruptResultLost), player, this);
								}
								else
								{
									// Other humans are still playing, so closing this message
									// skips the month instead of ending the game.
									Messaging.ShowSingleWait(IconLeft.Bankrupt, IconRight.Company, "YOUR COMPANY", "IS BANKRUPT.", "YOU HAVE LOST !", "OKAY", new Callback(player.SkipMonth), player, this);
								}
							}
							else if (player.AreLastMonthsRuined(1) || player.AreLastMonthsRuined(2))
							{
								Messaging.ShowSingleWait(IconLeft.Attention, IconRight.Company, "LEVEL OF DEBT", "IS TOO HIGH.", "ACTION REQUIRED !", "OKAY", null, player, this);
							}
						}
						else
						{
							// A human who went bankrupt earlier has each month skipped this way.
							Messaging.ShowSingleWait(IconLeft.Info, IconRight.Company, "THIS PLAYER IS", "CURRENTLY ON", "VACATION.", "OKAY", new Callback(player.SkipMonth), player, this);
						}
					}
				}
				else
				{
					Messaging.ShowSingleWait(IconLeft.Info, IconRight.Company, "ALL OTHER PLAYERS", "ARE BANKRUPTED.", "YOU WON !", "OKAY", new Callback(BankruptResultWon), player, this);
				}
			}
		}
		#endregion
		#region ###  PUBLIC Methods  ##################################################
		
		/// <summary>
		/// Makes this office the player's input target, refreshes the texts and label, clears the
		/// inner-window flag and turns on drawing and updates. Setting wait to 60 blocks A_R for
		/// the next 60 updates.
		/// </summary>
		public void Show()
		{
			wait = 60;
			player.Focus = this;
			UpdateStrings();
			SetActionString(null);

			isinnerwin = false;
			base.Enabled = true;
			base.Visible = true;
		}

		/// <summary>
		/// Turns off updates and drawing only; focus and selection stay as they were.
		/// </summary>
		public void Hide()
		{
			base.Enabled = false;
			base.Visible = false;
		}

		/// <summary>
		/// Closing this message calls FinishMonth on the player.
		/// </summary>
		private void ShowMonthOverMessage()
		{
			Messaging.ShowSingle(IconLeft.Stop, IconRight.Company, "SORRY, THE MONTH", "IS OVER.", "", "OKAY", new Callback(player.FinishMonth), player, this);
		}
		#endregion
	}
}
