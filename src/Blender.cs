/*
 * Applies full-screen brightness and saturation transitions to the rendered frame. BeginDraw sends
 * the scene into an off-screen target. Draw, with a high DrawOrder, runs that image through the
 * BlendingEffects shader into a second target and draws the result to the back buffer. SingleBlend
 * and DoubleBlend start a transition, and Update steps Brightness or Saturation by a fixed amount
 * each frame. FadeOut and FadeIn clamp the value, fire the callbacks and either end the transition
 * or turn it around. The static Blending and Active flags are shared by every instance and can be
 * read by other code.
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
    public class Blender : DrawableGameComponent
    {
        /// <summary>
        /// Shader inputs moved by transitions. The fades clamp them to 0 or 1, with 1 the untouched
        /// value that DoubleBlend resets them to.
        /// </summary>
        public float Intensity = 1f;
        public float Saturation = 1f;
        public float Brightness = 1f;
        public float Blur = 1f;
        private Effect effects = null;
        private SpriteBatch sbatch = null;
        private RenderTarget2D resolveTarget = null;
        private RenderTarget2D renderTarget = null;
        private SingleBlendingType stype;
        private DoubleBlendingType dtype;
        /// <summary>
        /// Amount added to or subtracted from the moving value on each Update, so it sets how many
        /// frames a transition takes.
        /// </summary>
        private float factor = 0f;
        /// <summary>
        /// True while a DoubleBlend runs, so reaching 0 turns the fade around instead of ending it.
        /// </summary>
        private bool isdouble = false;
        /// <summary>
        /// Stays true after a fade-out completes and after a double blend ends. Only a finished
        /// single fade-in clears it.
        /// </summary>
        public static bool Active;
        /// <summary>
        /// Set while a transition runs. It gates both the stepping in Update and the shader pass in
        /// Draw, and new SingleBlend or DoubleBlend calls are ignored while it is set.
        /// </summary>
        public static bool Blending = false;
        /// <summary>
        /// callback1 fires when a fade-out reaches 0 or a single fade-in reaches 1. callback2 fires
        /// only when the in phase of a double blend reaches 1.
        /// </summary>
        private Callback callback1 = null;
        private Callback callback2 = null;

        public Blender()
            : base(OI2.Game)
        {
            // The high draw order makes this component draw after lower-ordered ones such as the
            // Drawer (order 1), so it works on the finished scene.
            this.DrawOrder = 1000;
            OI2.Game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            sbatch = new SpriteBatch(GraphicsDevice);
            effects = Game.Content.Load<Effect>("effects\\BlendingEffects");
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            SurfaceFormat format = pp.BackBufferFormat;

            // Both targets match the back buffer size and format, so the full-screen quads cover
            // it exactly. Only the resolve target keeps depth and multisampling, because the scene
            // itself is drawn into it.
            resolveTarget = new RenderTarget2D(GraphicsDevice, width, height, false, format, pp.DepthStencilFormat, pp.MultiSampleCount, RenderTargetUsage.DiscardContents);
            renderTarget = new RenderTarget2D(GraphicsDevice, width, height, false, format, DepthFormat.None);
        }

        protected override void UnloadContent()
        {
            resolveTarget.Dispose();
            renderTarget.Dispose();
        }

        /// <summary>
        /// Starts a one-way transition from the current value of Brightness or Saturation, which is
        /// not reset here. For example, with factor 0.25, fading out from 1 gives 0.75, 0.5 and
        /// 0.25, then reaches 0 and fires the callback on the fourth update.
        /// </summary>
        public void SingleBlend(SingleBlendingType type, Callback callback, float factor)
        {
            if (!Blending)
            {
                stype = type;
                callback1 = callback;
                this.factor = factor;
                isdouble = false;
                Blending = true;
                Active = true;
            }
        }

        /// <summary>
        /// Runs an out phase and then an in phase. All three shader values are reset to 1, the
        /// matching out type is chosen, and FadeOut later switches to the in type. Any type outside
        /// the two handled cases leaves Blending false, so nothing starts.
        /// </summary>
        public void DoubleBlend(DoubleBlendingType type, Callback cout, Callback cin, float factor)
        {
            if (!Blending)
            {
                isdouble = true;
                dtype = type;
                callback1 = cout;
                callback2 = cin;
                this.factor = factor;
                Brightness = 1f;
                Saturation = 1f;
                Intensity = 1f;
                switch (dtype)
                {
                    case DoubleBlendingType.Saturation:
                        stype = SingleBlendingType.SaturateOut;
                        Blending = true;
                        Active = true;
                        break;
                    case DoubleBlendingType.Brightness:
                        stype = SingleBlendingType.FadeOut;
                        Blending = true;
                        Active = true;
                        break;
                }
            }
        }

        public void Set(float intensity, float saturation, float brightness, float blur)
        {
            Intensity = intensity;
            Saturation = saturation;
            Brightness = brightness;
            Blur = blur;
        }

        /// <summary>
        /// Must be called before the scene is drawn each frame, so the scene lands in
        /// resolveTarget, the texture Draw reads from.
        /// </summary>
        public void BeginDraw()
        {
            GraphicsDevice.SetRenderTarget(resolveTarget);
        }

        public override void Draw(GameTime time)
        {
            // The first pass draws the scene through the effect into renderTarget. The second
            // draws that result to the back buffer while the original scene stays bound in texture
            // slot 1 with linear clamp sampling, so the shader can read both.
            if (Blending)
            {
                GraphicsDevice.SamplerStates[1] = SamplerState.LinearClamp;
                effects.Parameters["Intensity"].SetValue(Intensity);
                effects.Parameters["Saturation"].SetValue(Saturation);
                effects.Parameters["Brightness"].SetValue(Brightness);
                DrawFullscreenQuad(resolveTarget, renderTarget, effects);
                GraphicsDevice.SetRenderTarget(null);
                GraphicsDevice.Textures[1] = resolveTarget;
                Viewport port = GraphicsDevice.Viewport;
                DrawFullscreenQuad(renderTarget, port.Width, port.Height, effects);
            }
            base.Draw(time);
        }

        //Draws a texture over target, using the effect.
        void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget, Effect effect)
        {
            GraphicsDevice.SetRenderTarget(renderTarget);
            DrawFullscreenQuad(texture, renderTarget.Width, renderTarget.Height, effect);
        }

        //Draws a texture filling the full window, using the effect.
        void DrawFullscreenQuad(Texture2D texture, int width, int height, Effect effect)
        {
            sbatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque,
            null, null, null, effect);

            sbatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);

            sbatch.End();
        }

        public override void Update(GameTime time)
        {
            if (Blending)
            {
                // Only one value moves at a time, chosen by stype. In a double blend, FadeOut
                // flips stype from the out type to the in type.
                switch (stype)
                {
                    case SingleBlendingType.FadeIn:
                        FadeIn(ref Brightness);
                        break;
                    case SingleBlendingType.FadeOut:
                        FadeOut(ref Brightness);
                        break;
                    case SingleBlendingType.SaturateIn:
                        FadeIn(ref Saturation);
                        break;
                    case SingleBlendingType.SaturateOut:
                        FadeOut(ref Saturation);
                        break;
                }
            }
            base.Update(time);
        }

        private void FadeOut(ref float input)
        {
            // The strict comparison treats a step that would land exactly on 0 as the end: the
            // value is clamped to 0 and the completion path runs.
            if (input - factor > 0f)
            {
                input -= factor;
            }
            else
            {
                // The out phase of a double blend fires callback1 but keeps Blending set, so the
                // next update starts fading back in.
                if (isdouble)
                {
                    input = 0;
                    Active = true;
                    Blending = true;
                    if (callback1 != null)
                    {
                        callback1.Invoke();
                    }
                    switch (dtype)
                    {
                        case DoubleBlendingType.Saturation:
                            stype = SingleBlendingType.SaturateIn;
                            break;
                        case DoubleBlendingType.Brightness:
                            stype = SingleBlendingType.FadeIn;
                            break;
                    }
                }
                else
                {
                    input = 0;
                    Active = true;
                    Blending = false;
                    if (callback1 != null)
                    {
                        callback1.Invoke();
                    }
                }
            }
        }

        private void FadeIn(ref float input)
        {
            // Mirror of FadeOut: steps toward 1, and when the next step would reach or pass 1,
            // clamps to 1 and ends the transition.
            if (input + factor < 1f)
            {
                input += factor;
            }
            else
            {
                // A finished double blend leaves Active true and calls callback2. A finished
                // single fade-in clears Active and calls callback1.
                if (isdouble)
                {
                    input = 1;
                    Active = true;
                    Blending = false;
                    if (callback2 != null)
                    {
                        callback2.Invoke();
                    }
                }
                else
                {
                    input = 1;
                    Active = false;
                    Blending = false;
                    if (callback1 != null)
                    {
                        callback1.Invoke();
                    }
                }
            }
        }
    }
}
