/*
 * Plays the flight cutscene that leads into the extinguishing minigame, then shows that minigame's
 * outcome. Show stores the difficulty, player, oilfield and finishing callback, starts the flight
 * music and enables the component. Draw then animates the clouds, the open door and a parachuting
 * worker, and once the worker has fallen far enough it asks the blender to call Hide. Hide stops
 * the music and hands off to an Extinguish instance, with ShowResult as its callback. ShowResult
 * applies the outcome and shows a message whose button leads through BlendToOffice to HideResult,
 * which calls the stored callback.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace OI2
{
	public class Airplane : DrawableGameComponent, IControllable
	{
		#region Fields

		private SpriteBatch batch;
		private Texture2D gfxsky;
		private Texture2D gfxclouds;
		private Texture2D gfxplane;
		private Texture2D gfxdoor;
		private Texture2D gfxworker;
		private Texture2D gfxparachute;

		/// <summary>
		/// Horizontal scroll of the cloud layer in pixels, which also serves as the clock of the
		/// Start animation. Draw adds 3 per frame and ShowResult resets it to 0.
		/// </summary>
		private int cloudmove;
		/// <summary>
		/// Downward drop of the worker in pixels. It also drives his sideways drift at a third of
		/// this value, and the private Show resets it.
		/// </summary>
		private int workerfall;
		/// <summary>
		/// Guards the end of the fall so the blend to Hide is requested once per flight; the public
		/// Show clears it.
		/// </summary>
		private bool workerout;

		private Sound sfxmusic;

		private Player player;
		private Oilfield oilfield;

		private Callback callback;
		private Extinguish extinguish;

		/// <summary>
		/// Start while the flight plays and Result after the minigame returns; Draw picks its scene
		/// from it.
		/// </summary>
		private AirplaneState state;

		private Difficulty difficulty;

		#endregion

		#region Constructor, LoadContent

		public Airplane()
			: base(OI2.Game)
		{
			this.Enabled = false;
			this.Visible = false;

			this.extinguish = new Extinguish();
			this.sfxmusic = Soundbox.CreateSound("flight");

			this.DrawOrder = 10;
			OI2.Game.Components.Add(this);
		}

		protected override void LoadContent()
		{
			this.batch = new SpriteBatch(this.GraphicsDevice);

			this.gfxsky = OI2.Game.Content.Load<Texture2D>("images/extinguish/extanim_sky");
			this.gfxclouds = OI2.Game.Content.Load<Texture2D>("images/extinguish/extanim_clouds");
			this.gfxplane = OI2.Game.Content.Load<Texture2D>("images/extinguish/extanim_plane");
			this.gfxdoor = OI2.Game.Content.Load<Texture2D>("images/extinguish/extanim_door");
			this.gfxworker = OI2.Game.Content.Load<Texture2D>("images/extinguish/ext_worker");
			this.gfxparachute = OI2.Game.Content.Load<Texture2D>("images/extinguish/ext_parachute");
		}

		#endregion

		#region Methods

		/// <summary>
		/// The Start animation advances inside Draw rather than Update, so its pace follows the
		/// number of draw calls.
		/// </summary>
		public override void Draw(GameTime time)
		{
			switch (this.state)
			{
				case AirplaneState.Start:
					this.batch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1f));
					this.batch.Draw(this.gfxsky, Vector2.Zero, null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
					this.batch.Draw(this.gfxclouds, new Vector2(-2053 + this.cloudmove, 0), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
					this.batch.Draw(this.gfxplane, new Vector2(200, 150), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);

					// Timeline in draws: cloudmove reaches 600 after 200 draws, so the closed door
					// shows until then. The worker then stands in the doorway for 34 draws (600 to
					// 699) before he starts falling.
					if (this.cloudmove < 600)
					{
						this.batch.Draw(this.gfxdoor, new Vector2(922, 318), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
					}
					else if (this.cloudmove >= 600 && this.cloudmove < 700)
					{
						// Only the first 22x44 cell of the worker sheet is drawn, at half size.
						this.batch.Draw(this.gfxworker, new Vector2(925, 324), new Rectangle(0, 0, 22, 44), Color.White, 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
					}
					else
					{
						// The worker drifts right by a third of his drop; for example, workerfall
						// 150 places him at (975, 474).
						this.batch.Draw(this.gfxworker, new Vector2(925 + this.workerfall / 3, 324 + this.workerfall), new Rectangle(0, 0, 22, 44), Color.White, 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);

						// Free fall runs at 3 pixels per draw for 50 draws until 150. Then the
						// parachute is drawn and he sinks 1 pixel per draw for 350 draws until
						// 500.
						if (this.workerfall < 150)
						{
							this.workerfall = this.workerfall + 3;
						}
						else if (this.workerfall < 500)
						{
							this.workerfall++;
							this.batch.Draw(this.gfxparachute, new Vector2(909 + this.workerfall / 3, 280 + this.workerfall), null, Color.White, 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
						}
						else
						{
							// The fall stays at 500 while the blend runs, and the flag stops the
							// blend from being requested again on every later draw.
							if (!this.workerout)
							{
								OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(Hide), null, Globals.BLEND_FACTOR_MEDIUM);
								this.workerout = true;
							}
						}
					}

					this.cloudmove += 3;

					this.batch.End();
					break;

				// Static scene shown behind the result message: there is no worker, and the clouds
				// stay where ShowResult reset them.
				case AirplaneState.Result:
					this.batch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1f));
					this.batch.Draw(this.gfxsky, Vector2.Zero, null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
					this.batch.Draw(this.gfxclouds, new Vector2(-2053 + this.cloudmove, 0), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
					this.batch.Draw(this.gfxplane, new Vector2(200, 150), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
					this.batch.Draw(this.gfxdoor, new Vector2(922, 319), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);

					this.batch.End();
					base.Draw(time);
					break;
			}
		}

		/// <summary>
		/// The airplane takes the player's focus but ignores controller input, because every
		/// IControllable handler in this class is empty.
		/// </summary>
		public void JoyLeft(Controller controller, ref float x, ref float y)
		{
		}

		public void JoyLeftX(Controller controller, ref float input)
		{
		}

		public void JoyLeftY(Controller controller, ref float input)
		{
		}

		public void JoyRight(Controller controller, ref float x, ref float y)
		{
		}

		public void JoyRightX(Controller controller, ref float input)
		{
		}

		public void JoyRightY(Controller controller, ref float input)
		{
		}

		public void TriggerLeft(Controller controller, ref float input)
		{
		}

		public void TriggerRight(Controller controller, ref float input)
		{
		}

		public void DPad(Controller controller, ref float x, ref float y)
		{
		}

		public void RB_P(Controller controller)
		{
		}

		public void RB_R(Controller controller)
		{
		}

		public void LB_P(Controller controller)
		{
		}

		public void LB_R(Controller controller)
		{
		}

		public void A_P(Controller controller)
		{
		}

		public void A_R(Controller controller)
		{
		}

		public void B_P(Controller controller)
		{
		}

		public void B_R(Controller controller)
		{
		}

		public void X_P(Controller controller)
		{
		}

		public void X_R(Controller controller)
		{
		}

		public void Y_P(Controller controller)
		{
		}

		public void Y_R(Controller controller)
		{
		}

		public void LSTICK_P(Controller controller)
		{
		}

		public void LSTICK_R(Controller controller)
		{
		}

		public void RSTICK_P(Controller controller)
		{
		}

		public void RSTICK_R(Controller controller)
		{
		}

		public void START_R(Controller controller)
		{
		}

		public void BACK_P(Controller controller)
		{
		}

		public void BACK_R(Controller controller)
		{
		}

		public void START_P(Controller controller)
		{
		}

		/// <summary>
		/// Entry point of the sequence. The state must be Start before the component is enabled, so
		/// that Draw runs the flight animation.
		/// </summary>
		public void Show(Difficulty difficulty, Player player, Oilfield oilfield, Callback callback)
		{
			this.state = AirplaneState.Start;

			this.difficulty = difficulty;
			this.player = player;
			this.oilfield = oilfield;
			this.callback = callback;

			this.workerout = false;

			this.sfxmusic.Play(true, 1f, 0f, 0f);
			this.Show();
		}

		/// <summary>
		/// Shared by both phases: it restarts the fall, makes this component the player's focus and
		/// enables updating and drawing.
		/// </summary>
		private void Show()
		{
			this.workerfall = 0;
			this.player.Focus = this;

			this.Enabled = true;
			this.Visible = true;
		}

		/// <summary>
		/// Blender callback at the end of the fall. The airplane turns off while Extinguish runs,
		/// and Result is set so that the next Show, from ShowResult, draws the static scene.
		/// </summary>
		private void Hide()
		{
			this.Enabled = false;
			this.Visible = false;

			this.sfxmusic.Stop();

			this.extinguish.Show(this.difficulty, this.player, this.oilfield, new CallbackIntFloat(ShowResult));

			this.state = AirplaneState.Result;
		}

		/// <summary>
		/// Callback from Extinguish with the days spent and the remaining energy fraction. The
		/// oilfield receives 1 - energy, so energy 0.7 passes 0.3. An energy of 0.5 or more counts
		/// as success, and in both cases the days are added and the damage shows as a truncated
		/// percent (Damage 0.254 shows 25 %).
		/// </summary>
		public void ShowResult(int days, float energy)
		{
			// The clouds restart at their origin for the static Result scene.
			this.cloudmove = 0;
			this.Show();

			this.oilfield.Extinguish(1f - energy);

			if (energy >= 0.5f)
			{
				this.player.AddDays(days);

				Messaging.ShowResult(IconLeft.Fire, IconRight.Company, "EXTINGUISHED", "SUCCESSFULLY", "DURATION:", "DAMAGE:", "RESTRICTION:",
					days.ToString() + " DAYS", ((int)(this.oilfield.Damage * 100)).ToString() + " %", this.oilfield.DamageDuration.ToString() + " MTH", "OKAY", 
					new Callback(BlendToOffice), this.player, this);
			}
			else
			{
				this.player.AddDays(days);

				Messaging.ShowResult(IconLeft.Fire, IconRight.Company, "EXTINGUISH", "FAILED", "DURATION:", "DAMAGE:", "RESTRICTION:",
					days.ToString() + " DAYS", ((int)(this.oilfield.Damage * 100)).ToString() + " %", this.oilfield.DamageDuration.ToString() + " MTH", "OKAY",
					new Callback(BlendToOffice), this.player, this);
			}
		}

		/// <summary>
		/// OKAY callback of the result message; the blend ends in HideResult.
		/// </summary>
		private void BlendToOffice()
		{
			OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(HideResult), null, Globals.BLEND_FACTOR_MEDIUM);
		}

		/// <summary>
		/// Last step of the sequence: it turns the component off and hands control back through the
		/// callback given to Show.
		/// </summary>
		private void HideResult()
		{
			this.Enabled = false;
			this.Visible = false;

			this.callback.Invoke();
		}

		#endregion
	}
}
