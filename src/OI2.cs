/*
 * Hosts the game loop and the shared state that the rest of the game reads through static members:
 * the player list, the index of the player whose turn it is, round and year counters, mission
 * goals, the blender, the setup screens and the month-end screen. Update advances a global tick
 * counter that serves as the clock for short input locks here and in other components. It also
 * lets any human pad change the master volume on shoulder-button release, and fades the title
 * music once requested. A month runs as GoNextPlayer stepping through the human players, then the
 * month-end screen, then NewRound and, every twelfth round, NewYear. The remaining statics count,
 * filter and rank players.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace OI2
{
    public class OI2 : Game
    {
        //game
        private static Game game;
        private static Blender blender;
        private static Storage storage;
        private static VideoEngine video;

        //rendering
        private SpriteBatch batch;
        private GraphicsDeviceManager graphics;

        //core
        private static Intro intro;
        private static Goals goals;
        private static PlayerSetup psetup;
        private static MissionSetup msetup;
        private static Monthend monthend;
        /// <summary>
        /// Global tick counter, raised once per Update call and read through Time; input locks
        /// compare against it.
        /// </summary>
        private static int time;
        private static int year;
        private static int round;
        /// <summary>
        /// Index into players of the player whose turn it is. GoNextPlayer walks it from 0 to
        /// CountHumanPlayers()-1 and ShowMonthend resets it to 0, so turns visit only that many
        /// leading entries of the list.
        /// </summary>
        private static int cplayer;
        private static Mission cmission;
        /// <summary>
        /// Mission goals in years, investment capital and market share, defaulted in Initialize and
        /// tested by HasAnyoneReachedCapitalGoal and HasAnyoneReachedMarketShareGoal.
        /// </summary>
        private static int myears;
        private static int mcapital;
        private static int mshare;
        public static bool isintro;
        public static bool isdebug;

        //players
        private static List<Player> players;

        //misc
        private static int tlocked;
        /// <summary>
        /// Throttles volume changes: after one change, Update ignores the shoulder buttons until
        /// more than 4 ticks have passed since tlocked.
        /// </summary>
        private static bool locked;
        /// <summary>
        /// Each pad's state from the last unlocked Update, one slot per PlayerIndex. A button
        /// counts as clicked when it was pressed here and is released now.
        /// </summary>
        private static GamePadState[] pstate;

        //music
        private static bool sfxfade;
        private static Sound sfxmusic;

        /// <summary>
        /// Runs inside Main before the static game field is assigned, so nothing here may go
        /// through OI2.Game; that becomes usable from Initialize onward. Soundbox is created before
        /// the title sound is requested from it.
        /// </summary>
        public OI2(Point presolution)
        {          
            Components.Add(new GamerServicesComponent(this));
            Content.RootDirectory = "Content";
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = presolution.X;
            graphics.PreferredBackBufferHeight = presolution.Y;

            //sfx
            Soundbox.Create(Content);
            sfxmusic = Soundbox.CreateSound("title");

            //game
            pstate = new GamePadState[4];
            players = new List<Player>();
            isintro = true;
            isdebug = false;
        }

        protected override void Initialize()
        {
            //init game
            blender = new Blender();
            psetup = new PlayerSetup();
            msetup = new MissionSetup();
            video = new VideoEngine();

            // The constructor sets isintro to true, so the debug branch runs only if it is changed
            // before Initialize. The intro starts at brightness 0 and fades in while the title
            // music loops.
            if(isintro)
            {
                //intro
                intro = new Intro();
                intro.Show();
                sfxmusic.Play(true,1.0f,0,0);
                new Player(Intelligence.Master,Company.AllAmerica,OfficeType.TypeA);
                GC.Collect();

                //fade
                OI2.Blender.Brightness = 0.0f;
                blender.SingleBlend(SingleBlendingType.FadeIn,null,Globals.BLEND_FACTOR_MEDIUM);
            }
            else
            {
                //debug
                CreateDebugGame();
            }

            //init secondary
            myears = 3;
            // Defaults are 3 years, 60,000,000 capital and 80 share. Monthend and goals are
            // created here unconditionally, replacing any instances NewGame made during
            // CreateDebugGame.
            mcapital = 60000000;
            mshare = 80;
            monthend = new Monthend();
            goals = new Goals();
            
            //super
            base.Initialize();
        }

        protected override void LoadContent()
        {
            //batch
            batch = new SpriteBatch(this.GraphicsDevice);
        }

        private void Lock()
        {
            tlocked = Time;
            locked = true;
        }

        private void Unlock()
        {
            locked = false;
        }

        protected override void Update(GameTime gametime)
        {
            //update
            if(time < Int32.MaxValue-1)
            {
                // Advances one tick per frame; the else branch restarts at 0 just before
                // Int32.MaxValue, so the increment never overflows.
                time++;
            }
            else
            {
                time = 0;
            }

            //check volume controls
            if(!locked)
            {
                // Checks all four pads on every unlocked frame; each click goes through
                // IsPlayerIndexActive, so only pads owned by a human player change the volume.
                for(int i = 0; i < 4; i++)
                {
                    //volume down
                    if(GamePad.GetState((PlayerIndex)i).Buttons.LeftShoulder == ButtonState.Released &&
                       pstate[i].Buttons.LeftShoulder == ButtonState.Pressed)
                    {
                        if(OI2.IsPlayerIndexActive((PlayerIndex)i))
                        {
                            // MasterVolume stays within 0 to 7. The click plays only while the
                            // current player's office is enabled, and the lock is set even when
                            // the volume is already at its limit.
                            if(Soundbox.MasterVolume > 0)
                            {
                                Soundbox.MasterVolume--;
                                if(players[cplayer] != null && players[cplayer].Office != null && players[cplayer].Office.Enabled)
                                {
                                    Soundbox.Play("place",1.0f,0,0);
                                }
                            }
                            else
                            {
                                Soundbox.MasterVolume = 0;
                            }
                            Lock();
                        }
                        // After a volume-down release, the volume-up check for the same pad is
                        // skipped this frame, whether or not a human owns the pad.
                        continue;
                    }

                    //volume up
                    if(GamePad.GetState((PlayerIndex)i).Buttons.RightShoulder == ButtonState.Released &&
                       pstate[i].Buttons.RightShoulder == ButtonState.Pressed)
                    {
                        if(OI2.IsPlayerIndexActive((PlayerIndex)i))
                        {
                            if(Soundbox.MasterVolume < 7)
                            {
                                Soundbox.MasterVolume++;
                                if(players[cplayer] != null && players[cplayer].Office != null && players[cplayer].Office.Enabled)
                                {
                                    Soundbox.Play("place",1.0f,0,0);
                                }
                            }
                            else
                            {
                                Soundbox.MasterVolume = 7;
                            }
                            Lock();
                        }
                    }
                }

                //save states
                for(int i = 0; i < 4; i++)
                {
                    // Saved only while unlocked, so during a lock the baseline stays at the last
                    // unlocked frame. A shoulder button held then and released during the lock
                    // still counts as a click once the lock ends.
                    pstate[i] = GamePad.GetState((PlayerIndex)i);
                }
            }

            //fade out music
            if(sfxfade)
            {
                if(sfxmusic.Volume > 0)
                {
                    // At 0.016 per tick, full volume reaches silence in about 63 ticks; after
                    // that, Stop is called on every tick while sfxfade stays true.
                    sfxmusic.Volume -= 0.016f;
                }
                else
                {
                    sfxmusic.Stop();
                }
            }

            //unlock
            if(Time - tlocked > 4)
            {
                // Same tick arithmetic as the briefcase lock but with a 4-tick window, so a lock
                // at tick 50 lifts at tick 55.
                Unlock();
            }

            //super
            base.Update(gametime);
        }

        protected override void Draw(GameTime time)
        {
            //draw blending
            if(Blender.Active && Blender.Blending)
            {
                // Blender's BeginDraw runs before the clear and before the components draw in
                // base.Draw.
                blender.BeginDraw();
            }
            GraphicsDevice.Clear(Color.Black);

            //super
            base.Draw(time);
        }

        public static int CountHumanPlayers()
        {
            int count = 0;
            for(int i = 0; i < players.Count; i++)
            {
                if(!players[i].IsCPU)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Unlike CountHumanPlayers, this leaves bankrupt humans out.
        /// </summary>
        public static int CountActiveHumanPlayers()
        {
            int count = 0;
            for(int i = 0; i < players.Count; i++)
            {
                if(!players[i].IsCPU && !players[i].IsBankrupt)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Compares by reference against the current player, so it returns true for an empty list
        /// or a list holding only the current player.
        /// </summary>
        public static bool AreAllOthersBankrupted()
        {
            foreach(Player p in players)
            {
                if(p != players[cplayer] && !p.IsBankrupt)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// CPU players are skipped, so only other humans decide the result.
        /// </summary>
        public static bool AreAllOtherHumansBankrupted()
        {
            foreach(Player p in players)
            {
                if(p != players[cplayer] && !p.IsCPU && !p.IsBankrupt)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Every player except the current one, in list order, bankrupt ones included.
        /// </summary>
        public static List<Player> GetOpponentPlayers()
        {
            List<Player> list = new List<Player>();
            foreach(Player p in OI2.Players)
            {
                if(p != OI2.players[cplayer])
                {
                    list.Add(p);
                }
            }
            return list;
        }

        public static List<Player> GetComputerPlayers()
        {
            List<Player> list = new List<Player>();
            foreach(Player p in OI2.Players)
            {
                if(p.IsCPU)
                {
                    list.Add(p);
                }
            }
            return list;
        }

        public static List<Player> GetActiveComputerPlayers()
        {
            List<Player> list = new List<Player>();
            foreach(Player p in OI2.Players)
            {
                if(p.IsCPU && !p.IsBankrupt)
                {
                    list.Add(p);
                }
            }
            return list;
        }

        public static int CountCPUs()
        {
            int count = 0;
            foreach(Player p in OI2.Players)
            {
                if(p.IsCPU)
                {
                    count++;
                }
            }
            return count;
        }

        public static int CountHumans()
        {
            int count = 0;
            foreach(Player p in OI2.Players)
            {
                if(!p.IsCPU)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// The Storage is created once and kept; device selection runs again on every call.
        /// </summary>
        public static void OpenStorage()
        {
            if(storage == null)
            {
                storage = new Storage();
            }
            storage.SelectDevice();
        }

        /// <summary>
        /// Resets the counters to 0 and the turn to the first player, then rolls world events for
        /// the first year; the player list is left as it is.
        /// </summary>
        public static void NewGame(Mission mission)
        {
            //init
            OI2.Round = 0;
            OI2.Year = 0;
            cplayer = 0;
            cmission = mission;
            if (monthend == null) monthend = new Monthend();
            if (goals == null) goals = new Goals();
            Economy.GenerateWorldEvents();
        }

        public static void NewRound()
        {
            //counting
            OI2.Round += 1;

            //game events
            Player.UpdateGovernmentOilfields();
            Player.Newspaper.UpdateNewspaper();

            // Round is raised before this test, so the 12th, 24th and later calls after NewGame
            // start a new year. For example, Round going from 11 to 12 moves Year from 0 to 1.
            // Round 0 is excluded.
            if(OI2.Round > 0 && OI2.Round % 12 == 0)
            {
                NewYear();
            }
        }

        public static void NewYear()
        {
            OI2.Year += 1;
            Economy.GenerateWorldEvents();
        }

        public static void GoNextPlayer()
        {
            Player.Worldmap.ResetState();
            RevokePlayerFocus();
            // With two humans, from cplayer 0 the next player is shown, and from cplayer 1 the
            // test 1 < 1 fails and the month end follows. Both paths run as the callback of a
            // brightness blend.
            if(cplayer < CountHumanPlayers()-1)
            {
                Blender.DoubleBlend(DoubleBlendingType.Brightness,ShowNextPlayer,null,Globals.BLEND_FACTOR_MEDIUM);
            }
            else
            {
                Blender.DoubleBlend(DoubleBlendingType.Brightness,ShowMonthend,null,Globals.BLEND_FACTOR_MEDIUM);
            }
        }

        private static void ShowNextPlayer()
        {
            // The outgoing office is hidden and reset before cplayer moves, so the old and the new
            // player are each touched once.
            players[cplayer].Office.Hide();
            players[cplayer].Office.ResetState();
            cplayer++;
            players[cplayer].Office.ShowNextMonth();
        }

        private static void ShowMonthend()
        {
            players[cplayer].Office.Hide();
            players[cplayer].Office.ResetState();
            // cplayer is reset before NewRound and before players[0]'s ShowNextMonth is handed to
            // the month-end screen, so the next month opens on the first player.
            cplayer = 0;
            NewRound();
            RevokePlayerFocus();
            monthend.Show(players[cplayer].Office.ShowNextMonth);
        }

        /// <summary>
        /// Players without a controller keep their Focus.
        /// </summary>
        public static void RevokePlayerFocus()
        {
            foreach(Player p in players)
            {
                if(p != null && p.Controller != null)
                {
                    p.Focus = null;
                }
            }
        }

        /// <summary>
        /// True when a non-CPU player is bound to that pad; Update uses it to ignore volume clicks
        /// from pads no human owns.
        /// </summary>
        public static bool IsPlayerIndexActive(PlayerIndex index)
        {
            foreach(Player p in players)
            {
                if(p != null && !p.IsCPU && p.Index == index)
                {
                    return true;
                }
            }
            return false;
        }

        public static Game Game
        {
            get{return game;}
        }

        public static Goals Goals
        {
            get{return goals;}
            set{goals = value;}
        }

        public static VideoEngine VideoPlayer
        {
            get{return video;}
        }

        public static List<Player> Players
        {
            get{return players;}
        }

        /// <summary>
        /// Groups players in a fixed order of four Company values, keeping list order within each
        /// group; a player whose company is none of these is left out.
        /// </summary>
        public static List<Player> PlayersSorted
        {
            get
            {
                //sort players
                List<Player> list = new List<Player>(4);
                foreach(Player p in Players)
                {
                    if(p.Company == Company.TransOil)
                    {
                        list.Add(p);
                    }
                }
                foreach(Player p in Players)
                {
                    if(p.Company == Company.AllAmerica)
                    {
                        list.Add(p);
                    }
                }
                foreach(Player p in Players)
                {
                    if(p.Company == Company.Explora)
                    {
                        list.Add(p);
                    }
                }
                foreach(Player p in Players)
                {
                    if(p.Company == Company.InterOil)
                    {
                        list.Add(p);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Throws if cplayer is outside the list, for example before any player is added.
        /// </summary>
        public static Player CurrentPlayer
        {
            get{return players[cplayer];}
        }

        public static int Time
        {
            get{return time;}
        }

        public static int Round
        {
            get{return round;}
            set{round = value;}
        }

        public static int Year
        {
            get{return year;}
            set{year = value;}
        }

        public static Mission Mission
        {
            get{return cmission;}
            set{cmission = value;}
        }

        public static int MissionYears
        {
            get{return myears;}
            set{myears = value;}
        }

        public static int MissionCapital
        {
            get{return mcapital;}
            set{mcapital = value;}
        }

        public static int MissionShare
        {
            get{return mshare;}
            set{mshare = value;}
        }

        public static Blender Blender
        {
            get{return blender;}
        }

        public static PlayerSetup PlayerSetup
        {
            get{return psetup;}
        }

        public static MissionSetup MissionSetup
        {
            get{return msetup;}
        }

        public static Monthend Monthend
        {
            get{return monthend;}
            set{monthend = value;}
        }

        public static Sound TitleMusic
        {
            get{return sfxmusic;}
        }

        public static bool TitleMusicFadeOut
        {
            set{sfxfade = value;}
        }

        /// <summary>
        /// Leader for the current mission. Time ranks by cash plus investments, Capital by
        /// investments alone and Share by market share. Comparisons are strict, so a tie keeps the
        /// earlier player: 3,000,000+2,000,000 against 4,000,000+1,000,000 keeps the first.
        /// Bankrupt returns the first human who is not bankrupt. The result is null for an empty
        /// list, for Bankrupt with no such human, and for any other mission.
        /// </summary>
        public static Player BestPlayer
        {
            get
            {
                Player best = null;
                switch(OI2.Mission)
                {
                    case Mission.Time:
                        foreach(Player p in players)
                        {
                            if(best == null)
                            {
                                best = p;
                            }
                            else if(p.Cash+p.Investments > best.Cash+best.Investments)
                            {
                                best = p;
                            }
                        }
                        return best;
                    case Mission.Capital:
                        foreach(Player p in players)
                        {
                            if(best == null)
                            {
                                best = p;
                            }
                            else if(p.Investments > best.Investments)
                            {
                                best = p;
                            }
                        }
                        return best;
                    case Mission.Bankrupt:
                        foreach(Player p in players)
                        {
                            if(!p.IsCPU && !p.IsBankrupt)
                            {
                                return p;
                            }
                        }
                        return best;
                    case Mission.Share:
                        foreach(Player p in players)
                        {
                            if(best == null)
                            {
                                best = p;
                            }
                            else if(p.MarketShare > best.MarketShare)
                            {
                                best = p;
                            }
                        }
                        return best;
                }
                return best;
            }
        }

        /// <summary>
        /// Inclusive test of each player's investments against mcapital, 60,000,000 by default; it
        /// returns on the first match.
        /// </summary>
        public static bool HasAnyoneReachedCapitalGoal
        {
            get
            {
                foreach(Player p in players)
                {
                    if(p.Investments >= mcapital)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Inclusive test of each player's market share against mshare, 80 by default.
        /// </summary>
        public static bool HasAnyoneReachedMarketShareGoal
        {
            get
            {
                foreach(Player p in players)
                {
                    if(p.MarketShare >= mshare)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        //entry point
        public static void Main(string[] args)
        {     
            // The static game field is set here, before Run calls Initialize, which makes OI2.Game
            // usable from then on; the using block disposes the game after Run returns.
            game=new OI2(new Point(1280,720));
            using(game)
            {
                game.Run();
            }
        }

        /// <summary>
        /// Builds a fixed four-player game without the setup screens: one human on pad one and
        /// three CPUs at different Intelligence levels. Each player gets 5,000,000 cash and no
        /// investments so their standings start equal. The first office is shown before NewGame
        /// sets the Time mission and resets the counters.
        /// </summary>
        public void CreateDebugGame()
        {
            //game
            players = new List<Player>();
            players.Add(new Player(PlayerIndex.One,Company.AllAmerica,OfficeType.TypeC));
            players.Add(new Player(Intelligence.Master,Company.Explora,OfficeType.TypeA));
            players.Add(new Player(Intelligence.Skilled,Company.InterOil,OfficeType.TypeD));
            players.Add(new Player(Intelligence.Rookie,Company.TransOil,OfficeType.TypeB));
            
            //setup equal values for arbitrary order
            players[0].SetCash(5000000);
            players[1].SetCash(5000000);
            players[2].SetCash(5000000);
            players[3].SetCash(5000000);
            players[0].SetInvestment(0);
            players[1].SetInvestment(0);
            players[2].SetInvestment(0);
            players[3].SetInvestment(0);
            players[0].SetMarketShare();
            players[1].SetMarketShare();
            players[2].SetMarketShare();
            players[3].SetMarketShare();

            //show game
            players[0].Office.ShowNextMonth();
            NewGame(Mission.Time);
        }
    }
}
