/*
 * Draws and simulates one burning oil tower in the extinguishing minigame. The tower picks a
 * damage frame from its energy and overlays an animated, flickering fire whose size follows its
 * BurningState. Update runs only after Show has stored the player and enabled the tower. It
 * advances the fire animation, steps the state down as energy falls, drains the tower's energy
 * over time and drains a static energy shared by all towers. Explosion applies a dynamite blast,
 * and the properties expose position, radii, energy, dynamite count and the shared energy.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace OI2
{
	public class Tower : DrawableGameComponent
	{
		#region Fields

		private SpriteBatch batch;

		private Player player;

		private Texture2D gfxtower;
		private Texture2D gfxfire;

		private BurningState state;
		private Vector2 position;
		/// <summary>
		/// Tower health; it decides both the drawn damage frame and the burning level.
		/// </summary>
		private float energy;

		/// <summary>
		/// Column and row of the current 200x200 cell in the fire sheet.
		/// </summary>
		private int updatefirex;
		private int updatefirey;

		private float collisionradius;
		private float dynamitsetradius;

		private int dynamites;

		/// <summary>
		/// Shared by every tower: each burning tower drains it in Update, and a blast on a finished
		/// tower costs 0.15 of it.
		/// </summary>
		private static float cenergy;

		#endregion

		#region Constructor, LoadContent

		public Tower(Vector2 point, BurningState state, float energy)
			: base(OI2.Game)
		{
			this.position = point;
			this.state = state;
			this.energy = energy;

			this.Enabled = false;
			this.Visible = false;

			this.collisionradius = 12f;
			this.dynamitsetradius = 30f;

			// DrawOrder grows with the tower's Y, so towers lower on the screen are drawn over
			// those above them.
			base.DrawOrder = (int)point.Y + 103;
			OI2.Game.Components.Add(this);
		}

		protected override void LoadContent()
		{
			this.batch = new SpriteBatch(this.GraphicsDevice);

			this.gfxtower = OI2.Game.Content.Load<Texture2D>("images/extinguish/ext_tower");
			this.gfxfire = OI2.Game.Content.Load<Texture2D>("images/extinguish/ext_fire");
		}

		#endregion

		#region Methods

		public override void Draw(GameTime time)
		{
			batch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1f));

			// Five 103x151 frames sit side by side, one per 0.2 band of energy; for example,
			// energy 0.5 picks the frame at x 206.
			if (this.energy >= 0.8f)
			{
				this.batch.Draw(this.gfxtower, this.position, new Rectangle(0, 0, 103, 151), Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
			}
			else if (this.energy >= 0.6f && this.energy < 0.8f)
			{
				this.batch.Draw(this.gfxtower, this.position, new Rectangle(103, 0, 103, 151), Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
			}
			else if (this.energy >= 0.4f && this.energy < 0.6f)
			{
				this.batch.Draw(this.gfxtower, this.position, new Rectangle(206, 0, 103, 151), Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
			}
			else if (this.energy >= 0.2f && this.energy < 0.4f)
			{
				this.batch.Draw(this.gfxtower, this.position, new Rectangle(309, 0, 103, 151), Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
			}
			else
			{
				this.batch.Draw(this.gfxtower, this.position, new Rectangle(412, 0, 103, 151), Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
			}

			// Fire scale and offset shrink from High (full size) to Medium (0.6) and Low (0.3),
			// and other states draw no fire. The alpha is rerolled between 0.6 and 0.8 on every
			// draw to make the fire flicker.
			switch (this.state)
			{
				case BurningState.High:
					this.batch.Draw(this.gfxfire, new Vector2(-75 + this.position.X, -30 + this.position.Y), new Rectangle(this.updatefirex * 200, this.updatefirey * 200, 200, 200), new Color(new Vector4(1f, 1f, 1f, Tools.RandomBetween(0.6f, 0.8f))), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
					break;

				case BurningState.Medium:
					this.batch.Draw(this.gfxfire, new Vector2(-35 + this.position.X, 34 + this.position.Y), new Rectangle(this.updatefirex * 200, this.updatefirey * 200, 200, 200), new Color(new Vector4(1f, 1f, 1f, Tools.RandomBetween(0.6f, 0.8f))), 0f, Vector2.Zero, 0.6f, SpriteEffects.None, 0f);
					break;

				case BurningState.Low:
					this.batch.Draw(this.gfxfire, new Vector2(-4 + this.position.X, 89 + this.position.Y), new Rectangle(this.updatefirex * 200, this.updatefirey * 200, 200, 200), new Color(new Vector4(1f, 1f, 1f, Tools.RandomBetween(0.6f, 0.8f))), 0f, Vector2.Zero, 0.3f, SpriteEffects.None, 0f);
					break;
			}

			this.batch.End();
			base.Draw(time);
		}

		public override void Update(GameTime time)
		{
			// All simulation pauses while the system guide is open or the player's gamepad is
			// disconnected.
			if (!Guide.IsVisible)
			{
				if (GamePad.GetState(player.Index).IsConnected)
				{
					// Every sixth tick the fire frame moves along a row of six. After (5, 4) comes
					// (0, 5), and the step after that restarts at (0, 0).
					if (OI2.Time % 6 == 0)
					{
						if (this.updatefirey < 5)
						{
							if (this.updatefirex < 5)
							{
								this.updatefirex++;
							}
							else
							{
								this.updatefirex = 0;
								this.updatefirey++;
							}
						}
						else
						{
							this.updatefirey = 0;
						}
					}

					// States only step down: energy of 0.6 or above keeps the current state, so a
					// tower never returns to High.
					if ((this.state == BurningState.Low || this.state == BurningState.Medium || this.state == BurningState.High))
					{
						if (this.energy < 0.6f && this.energy >= 0.4f)
						{
							this.state = BurningState.Medium;
						}
						else if (this.energy < 0.4f && this.energy >= 0.05)
						{
							this.state = BurningState.Low;
						}
						else if (this.energy < 0.05f)
						{
							this.state = BurningState.Destroyed;
						}
					}

					// Every 200 ticks a burning tower loses 0.05 energy; for example, 0.62 drops
					// to 0.57 and the next tick makes the tower Medium.
					if (OI2.Time % 200 == 0)
					{
						if (this.state == BurningState.Low || this.state == BurningState.Medium || this.state == BurningState.High)
						{
							if (this.energy > 0)
							{
								this.energy = this.energy - 0.05f;
							}
						}
					}

					// OI2.Time % 1 is always 0, so this block runs on every tick. Each burning
					// tower takes 0.00018 from the shared energy, so three burning towers drain
					// 0.0324 over 60 ticks.
					if (OI2.Time % 1 == 0)
					{
						if (this.state == BurningState.Low || this.state == BurningState.Medium || this.state == BurningState.High)
						{
							if (this.energy > 0)
							{
								if (Tower.cenergy - 0.00018 > 0)
								{
									Tower.cenergy = Tower.cenergy - 0.00018f;
								}
								else
								{
									Tower.cenergy = 0;
								}
							}
						}
					}

					// Keeps the shared energy between 0 and 500, including values set through
					// CurrentEnergy.
					Tower.cenergy = MathHelper.Clamp(Tower.cenergy, 0, 500);
				}
			}

			base.Update(time);
		}

		/// <summary>
		/// A blast costs 0.2 energy while more than 0.3 would remain. If the remainder would be
		/// above 0 but no more than 0.3, the tower becomes Extinguished and keeps its energy.
		/// Otherwise it becomes Destroyed with energy 0. For example, 0.9 becomes 0.7, 0.45 is
		/// extinguished and 0.2 is destroyed.
		/// </summary>
		public void Explosion()
		{
			if (this.state != BurningState.Extinguished && this.state != BurningState.Destroyed)
			{
				if (this.energy - 0.2f > 0)
				{
					if (this.energy - 0.2f > 0.3f)
					{
						this.energy -= 0.2f;
					}
					else
					{
						this.state = BurningState.Extinguished;
					}
				}
				else
				{
					this.energy = 0f;
					this.state = BurningState.Destroyed;
				}
			}
			else
			{
				// A blast on a tower that is already Extinguished or Destroyed costs the shared
				// energy 0.15 instead, floored at 0.
				if (Tower.cenergy - 0.15 > 0)
				{
					Tower.cenergy = Tower.cenergy - 0.15f;
				}
				else
				{
					Tower.cenergy = 0f;
				}
			}
		}

		/// <summary>
		/// Counts dynamite placed on this tower; the count is read and set through DynamiteCount.
		/// </summary>
		public void AddDynamite()
		{
			this.dynamites++;
		}

		#endregion

		#region Properties

		public BurningState State
		{
			get { return this.state; }
			set { this.state = value; }
		}

		public Vector2 Position
		{
			// Returns the draw position shifted by (27, 120), not the stored top-left corner.
			get { return new Vector2(this.position.X + 27, this.position.Y + 120); }
		}

		public float CollisionRadius
		{
			get { return this.collisionradius; }
		}

		public float DynamiteSetRadius
		{
			get { return this.dynamitsetradius; }
		}

		public float Energy
		{
			get { return this.energy; }
			set { this.energy = value; }
		}

		public int DynamiteCount
		{
			get { return this.dynamites; }
			set { this.dynamites = value; }
		}

		public static float CurrentEnergy
		{
			get { return Tower.cenergy; }
			set { Tower.cenergy = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Stores the player before enabling the tower, because Update reads that player's gamepad
		/// index.
		/// </summary>
		public void Show(Player player)
		{
			this.player = player;

			this.Enabled = true;
			this.Visible = true;
		}

		public void Hide()
		{
			this.Enabled = false;
			this.Visible = false;
		}

		#endregion
	}
}
