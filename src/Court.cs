/*
 * Runs the courtroom scene that settles a sabotage case against the player passed to the
 * constructor, and applies the sentence to that player's oilfields. Show stores the job, the job's
 * target as claimant and the callback, then enables the component in the Start state. Update waits
 * 210 frames, pronounces judgment with a gavel sound, waits 90 more frames and enters Finish. Once
 * judgment is given, Draw adds the verdict, a red marker for the penalty level and the culprit's
 * company name. In Finish, releasing A or B blends out, hides the court and invokes the callback.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace OI2
{
	public class Court : DrawableGameComponent, IControllable
	{
		#region Fields

		private SpriteBatch batch;

		private Texture2D gfxcourt;
		private Texture2D gfxverdict;
		private Texture2D gfxresult;

		private CourtState state;

		/// <summary>
		/// Set only in the constructor, so the court always judges this player, and this player's
		/// company name is what Draw shows.
		/// </summary>
		private Player culprit;
		private Player claimant;
		private SabotageJob job;
		private Callback callback;

		private string strcompany;

		/// <summary>
		/// Penalty level, one more than the number of successful sabotage attempts; it selects a
		/// marker slot in positions.
		/// </summary>
		private int penalty;
		/// <summary>
		/// Four marker slots in a 2x2 grid: index 0 is top left, 1 top right, 2 bottom left and 3
		/// bottom right.
		/// </summary>
		private Vector2[] positions;
		/// <summary>
		/// Frame countdown for the Start and Judgment pauses.
		/// </summary>
		private int wait;
        
		#endregion

		#region Constructor, LoadContent

		public Court(Player culprit)
			: base(OI2.Game)
		{
			this.culprit = culprit;
			this.InitPositions();

			this.Enabled = false;
			this.Visible = false;

			this.DrawOrder = 2;
			OI2.Game.Components.Add(this);
		}

		protected override void LoadContent()
		{
			this.batch = new SpriteBatch(this.GraphicsDevice);

			this.gfxcourt = OI2.Game.Content.Load<Texture2D>("images/office/court/court_ui");
			this.gfxverdict = OI2.Game.Content.Load<Texture2D>("images/office/court/court_verdict");
			this.gfxresult = OI2.Game.Content.Load<Texture2D>("images/office/court/quantity");
		}

		#endregion

		#region Methods

		private void InitPositions()
		{
			this.positions = new Vector2[4];
			this.positions[0] = new Vector2(484, 450);
			this.positions[1] = new Vector2(665, 450);
			this.positions[2] = new Vector2(484, 477);
			this.positions[3] = new Vector2(665, 477);
		}

		public override void Draw(GameTime time)
		{
			batch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1f));
			batch.Draw(this.gfxcourt, Vector2.Zero, null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);

			if (this.state == CourtState.Judgment || this.state == CourtState.Finish)
			{
				batch.Draw(this.gfxverdict, new Vector2(453, 119), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
				// Penalty must lie from 1 to 4 here, because positions has four slots; for
				// example, penalty 3 marks (484, 477).
				batch.Draw(this.gfxresult, this.positions[penalty - 1], null, Color.Red, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
				// Centres the company name on x = 640 by subtracting half its measured width.
				batch.DrawString(Fonts.GetFont(12), this.strcompany, new Vector2(640 - Fonts.GetFont(12).MeasureString(this.strcompany).X / 2, 346), Color.White);
			}

			batch.End();
			base.Draw(time);
		}

		public override void Update(GameTime time)
		{
			if (this.state == CourtState.Start)
			{
				if (this.wait > 0)
				{
					this.wait--;
				}
				else
				{
					// The judgment is applied once, at the moment the 210-frame wait runs out, and
					// wait is reloaded with 90 for the verdict pause.
					this.wait = 90;
					this.Judgment();
					Soundbox.Play("gavel", 1f, 0f, 0f);
					this.state = CourtState.Judgment;
				}
			}
			else
			{
				if (this.state == CourtState.Judgment)
				{
					if (this.wait > 0)
					{
						this.wait--;
					}
					else
					{
						// Wait is 0 when Finish begins, which is the condition the A and B
						// handlers check.
						this.state = CourtState.Finish;
					}
				}
			}

			base.Update(time);
		}

		/// <summary>
		/// Either button closes the court once the verdict pause has run. The blender is given Hide
		/// and the stored callback.
		/// </summary>
		public void A_R(Controller controller)
		{
			if (wait == 0 && state == CourtState.Finish)
			{
				OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(this.Hide), new Callback(this.callback), Globals.BLEND_FACTOR_MEDIUM);
			}
		}

		public void B_R(Controller controller)
		{
			if (wait == 0 && state == CourtState.Finish)
			{
				OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(this.Hide), new Callback(this.callback), Globals.BLEND_FACTOR_MEDIUM);
			}
		}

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

		public void B_P(Controller controller)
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
		/// Sentences the constructor's culprit. It first hands oilfields to the claimant through
		/// GiveawayOilfields, then for a penalty above 1 calls SocializeOilfields with penalty - 1.
		/// For example, Succeeded 2 gives penalty 3 and SocializeOilfields(2).
		/// </summary>
		private void Judgment()
		{
			this.penalty = this.job.Succeeded + 1;
			this.culprit.GiveawayOilfields(this.claimant);

			if (this.penalty > 1)
			{
				this.culprit.SocializeOilfields(this.penalty - 1);
			}
		}

		/// <summary>
		/// Applies the same sentence without the scene, taking the job's employer as culprit and
		/// the job's target as claimant.
		/// </summary>
		public static void Judgment(SabotageJob job)
		{
			int penalty = job.Succeeded + 1;
			job.EmployerPlayer.GiveawayOilfields(job.TargetPlayer);

			if (penalty > 1)
			{
				job.EmployerPlayer.SocializeOilfields(penalty - 1);
			}
		}

		/// <summary>
		/// The claimant comes from the job, while the culprit stays the one from the constructor.
		/// </summary>
		public void Show(SabotageJob job, Callback callback)
		{
			this.job = job;
			this.claimant = job.TargetPlayer;
			this.callback = callback;

			this.strcompany = Strings.Company2String(this.culprit.Company);
			this.Show();
		}

		/// <summary>
		/// Each call restarts the 210-frame pause and gives the culprit's input to the court.
		/// </summary>
		private void Show()
		{
			this.state = CourtState.Start;
			this.culprit.Focus = this;
			this.wait = 210;

			this.Enabled = true;
			this.Visible = true;
		}

		private void Hide()
		{
			this.Enabled = false;
			this.Visible = false;
		}

		#endregion
	}
}
