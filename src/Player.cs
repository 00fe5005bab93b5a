/*
 * Holds one company's whole game state: cash, investments, nine per-continent tanks, concessions,
 * delivery contracts, sabotage jobs, a detective and its own day/month/year calendar. Owned
 * oilfields are not stored here; every oilfield query scans the shared Worldmap continent grids
 * and matches Owner == this. The worldmap, newspaper, drilling, pipeline and airplane objects are
 * static and shared by all players; LoadSharedComponents creates them and Deconstruct drops them.
 * A month runs as StartMonth (or CPU_StartMonth), then AddDay calls that reap oil daily, then
 * FinishMonth, SkipMonth or CPU_FinishMonth, which play out the remaining days, log cash into
 * rcash and hand control on. The CPU_ methods make the buying, selling, drilling and sabotage
 * choices for computer players.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace OI2
{
    /// <summary>
    /// Players are compared by reference throughout (oilfield Owner checks, Government checks), so
    /// each company must be represented by exactly one Player instance for ownership scans to work.
    /// </summary>
    public class Player
    {
        #region Fields

        // playerflow
        private bool iscpu, isbankrupted, monthcanceled;

        // components and assets
        private Intelligence intelligence;
        /// <summary>
        /// Only the human constructor sets index and controller; CPU players keep the default index
        /// and a null controller, so Controller and Focus are only usable on human players.
        /// </summary>
        private PlayerIndex index;
        private Controller controller;
        private Company company;
        private Office office;
        private Court court;
        private DeliveryContract dcontract;
        private ExtinguishContract econtract;
        private Briefcase briefcase;
        private Telephone telephone;
        private Drawer drawer;
        private Computer computer;

        // tasks
        private int sabotagesucceeded;
        /// <summary>
        /// Jobs this player has commissioned, added by MakeSabotage and CPU_Sabotage. Ended jobs
        /// stay in the list; ExecuteAttacks and ValidateSabotage look only at entries whose Active
        /// flag is set.
        /// </summary>
        private List<SabotageJob> sabotagejobs;
        /// <summary>
        /// Delivery offers and deals for this player; GenerateContracts appends a new batch each
        /// year, and each entry's State decides whether BrowseContracts announces it or
        /// AccountContracts settles it.
        /// </summary>
        private List<Contract> contracts;

        // date
        private int day, month, year;

        // finance
        private int cash, investments;
        /// <summary>
        /// hcash, hinv and hshare feed the asset history and are cut to at most 12 points by
        /// BuildAssetHistory; rcash gets one cash value per finished month and is read by
        /// AreLastMonthsRuined to detect bankruptcy.
        /// </summary>
        private List<int> hcash, hinv, rcash;
        private List<float> hshare;

        // market
        private Tank[] tanks;
        /// <summary>
        /// Both arrays are indexed by the ContinentType value 0..8. In marketstate, true means the
        /// market is closed for this player, which is why IsMarketOpen negates the stored value.
        /// </summary>
        private bool[] concessions,
                                 marketstate;

        // extra
        private int drillspecprice, extspecprice;
        /// <summary>
        /// While set, TryToHarm uses the higher catch threshold against saboteurs.
        /// </summary>
        private bool hasdetective;
        /// <summary>
        /// Remaining months of detective service, counted down once per month by UpdateDetective.
        /// </summary>
        private int detectiveruntime;
        /// <summary>
        /// Each point is a scheduled dry-out: X is the day and Y the month on which one active
        /// field of this player dries out.
        /// </summary>
        List<Point> dryouts;
        /// <summary>
        /// Per-month purchase counters: X sums tank amounts bought via BuyTank, Y counts oilfields
        /// bought; both are reset at the start of every month.
        /// </summary>
        Point monthlyassets;

        // cpu
        bool cpustay, cpudrillspec;

        // graphics
        public Texture2D gfxcompany;
        public Texture2D gfxsignature;
        public Texture2D gfxoilfield;

        // shared assets
        private static Player government = null;
        /// <summary>
        /// These shared components are static, so every Player (human, CPU and Government) reads
        /// the same worldmap and newspaper.
        /// </summary>
        private static Drilling drilling = null;
        private static Pipeline pipeline = null;
        private static Airplane airplane = null;
        private static Newspaper newspaper = null;
        private static Worldmap worldmap = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Human constructor. The nullable index is cast directly, so passing null throws
        /// InvalidOperationException. LoadSharedComponents must run before GenerateContracts,
        /// because contract generation calls GetMemberMarkets, which reads Worldmap.Continents.
        /// </summary>
        public Player(PlayerIndex? index, Company company, OfficeType type)
        {
            this.company = company;
            this.index = (PlayerIndex)index;
            controller = new ControllerX(this.index);
            day = month = year = 0;

            office = new Office(type, this);
            court = new Court(this);
            dcontract = new DeliveryContract(this);
            econtract = new ExtinguishContract(this);
            briefcase = new Briefcase(this);
            drawer = new Drawer(this);
            telephone = new Telephone(this);
            computer = new Computer(this);

            concessions = new bool[9];
            marketstate = new bool[9];
            hcash = new List<int>();
            hinv = new List<int>();
            hshare = new List<float>();
            rcash = new List<int>();
            dryouts = new List<Point>();
            contracts = new List<Contract>();
            sabotagejobs = new List<SabotageJob>();

            // Investments are still 0 here, so both specialist prices are drawn from the lowest
            // band (adjustment 0).
            SetDrillingSpecialistPrice();
            SetExtinguishSpecialistPrice();

            LoadSharedComponents();
            InitTanks();
            LoadCompanyLogo();
            // The first year's dry-out count comes from RandomBetween(0, 4); later years use
            // RandomBetween(1, 5) in StartNewYear, so a first year may have none.
            GenerateDryOuts(0, 4);
            GenerateContracts();
        }

        /// <summary>
        /// CPU constructor: same setup as the human one, but no controller or player index, and
        /// iscpu is set so AddDay skips the phone, contract and office work that only human players
        /// need.
        /// </summary>
        public Player(Intelligence intelligence, Company company, OfficeType type)
        {
            this.intelligence = intelligence;
            this.company = company;
            this.iscpu = true;
            day = month = year = 0;

            office = new Office(type, this);
            court = new Court(this);
            dcontract = new DeliveryContract(this);
            econtract = new ExtinguishContract(this);
            briefcase = new Briefcase(this);
            drawer = new Drawer(this);
            telephone = new Telephone(this);
            computer = new Computer(this);

            concessions = new bool[9];
            marketstate = new bool[9];
            hcash = new List<int>();
            hinv = new List<int>();
            hshare = new List<float>();
            rcash = new List<int>();
            dryouts = new List<Point>();
            contracts = new List<Contract>();
            sabotagejobs = new List<SabotageJob>();

            SetDrillingSpecialistPrice();
            SetExtinguishSpecialistPrice();

            LoadSharedComponents();
            InitTanks();
            LoadCompanyLogo();
            GenerateDryOuts(0, 4);
            GenerateContracts();
        }

        /// <summary>
        /// Used only by the Government property. It sets just the company and its oilfield texture,
        /// leaving tanks, lists and components unset; the instance serves as an owner marker on
        /// oilfields and supplies Month to UpdateGovernmentOilfields.
        /// </summary>
        private Player(Company company)
        {
            iscpu = true;
            this.company = company;

            LoadCompanyLogo();
        }

        #endregion

        #region Initialization, deconstruction and content

        /// <summary>
        /// Picks the texture set by company; Government loads only the oilfield image, so its
        /// gfxcompany and gfxsignature remain null.
        /// </summary>
        private void LoadCompanyLogo()
        {
            switch (company)
            {
                case Company.TransOil:
                    gfxcompany = OI2.Game.Content.Load<Texture2D>("images/companies/company_0");
                    gfxoilfield = OI2.Game.Content.Load<Texture2D>("images/companies/oilfield_0");
                    gfxsignature = OI2.Game.Content.Load<Texture2D>("images/companies/signature_0");
                    break;
                case Company.AllAmerica:
                    gfxcompany = OI2.Game.Content.Load<Texture2D>("images/companies/company_1");
                    gfxoilfield = OI2.Game.Content.Load<Texture2D>("images/companies/oilfield_1");
                    gfxsignature = OI2.Game.Content.Load<Texture2D>("images/companies/signature_1");
                    break;
                case Company.Explora:
                    gfxcompany = OI2.Game.Content.Load<Texture2D>("images/companies/company_2");
                    gfxoilfield = OI2.Game.Content.Load<Texture2D>("images/companies/oilfield_2");
                    gfxsignature = OI2.Game.Content.Load<Texture2D>("images/companies/signature_2");
                    break;
                case Company.InterOil:
                    gfxcompany = OI2.Game.Content.Load<Texture2D>("images/companies/company_3");
                    gfxoilfield = OI2.Game.Content.Load<Texture2D>("images/companies/oilfield_3");
                    gfxsignature = OI2.Game.Content.Load<Texture2D>("images/companies/signature_3");
                    break;
                case Company.Government:
                    gfxoilfield = OI2.Game.Content.Load<Texture2D>("images/companies/oilfield_4");
                    break;
            }
        }

        /// <summary>
        /// Each component is created only while its static field is null, so the first constructed
        /// player builds them and later players reuse the same objects.
        /// </summary>
        public static void LoadSharedComponents()
        {
            if (worldmap == null) worldmap = new Worldmap();
            if (newspaper == null) newspaper = new Newspaper();
            if (drilling == null) drilling = new Drilling();
            if (pipeline == null) pipeline = new Pipeline();
            if (airplane == null) airplane = new Airplane();
        }

        /// <summary>
        /// Clears the game-wide references in OI2 and the shared components so that the next
        /// LoadSharedComponents call builds fresh ones, then forces a garbage collection to release
        /// the old game's objects at once.
        /// </summary>
        public static void Deconstruct()
        {
            // remove references to provocable objects
            OI2.Monthend = null;
            OI2.Goals = null;
            OI2.Players.Clear();

            // remove references to shared components
            worldmap = null;
            newspaper = null;
            drilling = null;
            pipeline = null;
            airplane = null;

            // refresh garbage control
            GC.Collect();
        }

        #endregion

        #region Date and time control

        /// <summary>
        /// Calls AddDay the given number of times and ignores its month-end result; zero or
        /// negative counts do nothing.
        /// </summary>
        public void AddDays(int days)
        {
            for (int i = 0; i < days; i++)
            {
                AddDay();
            }
        }

        /// <summary>
        /// Advances the day by one while the month has days left; once day + 1 passes the month
        /// length, the day stays at the last day and true is returned to signal month end. Oil is
        /// reaped on every call, including the clamped month-end call.
        /// </summary>
        public bool AddDay()
        {
            bool monthend = false;

            if (day + 1 <= Tools.GetMonthDays(month))
            {
                day++;
                monthend = false;
            }
            else
            {
                day = Tools.GetMonthDays(month);
                monthend = true;
            }

            // Bankrupt players neither produce oil nor get events; CPU players also skip contract
            // offers, dry-outs, delayed calls and office text refreshes.
            if (!isbankrupted)
            {
                ReapOil(month);

                if (!iscpu)
                {
                    BrowseContracts();
                    CheckForDryOuts();
                    telephone.CheckForDelayedCalls();
                    office.UpdateStrings();
                }
            }

            return monthend;
        }

        /// <summary>
        /// Plays out the rest of the month for a human player, records the closing cash, runs this
        /// player's sabotage jobs and passes the turn to the next player.
        /// </summary>
        public void FinishMonth()
        {
            monthcanceled = true;

            // Example: a 30-day month at day 12 gives 30 - 12 + 1 = 19 AddDay calls; 18 reach day
            // 30 and the last one takes the month-end branch, so oil is reaped 19 times.
            AddDays(Tools.GetMonthDays(month) - day + 1);
            rcash.Add(cash);

            // With important calls pending, attacks run first and the calls are shown with
            // OI2.GoNextPlayer as callback, so the turn passes only after the player has seen
            // them; otherwise unimportant calls are cleared first and the turn passes at once.
            if (telephone.AreImportantMessagesAvailable)
            {
                ExecuteAttacks();
                telephone.ShowImportantCalls(OI2.GoNextPlayer);
            }
            else
            {
                telephone.MuckOutUnimportantCalls();
                ExecuteAttacks();
                OI2.GoNextPlayer();
            }
        }

        /// <summary>
        /// Runs the same day count and cash logging as FinishMonth, but executes no sabotage and
        /// shows no calls before passing the turn.
        /// </summary>
        public void SkipMonth()
        {
            monthcanceled = true;

            AddDays(Tools.GetMonthDays(month) - day + 1);
            rcash.Add(cash);

            OI2.GoNextPlayer();
        }

        /// <summary>
        /// Opens a human player's month. Resets the monthly counters, moves the calendar forward
        /// (month starts at 0, so the first call gives month 1) and rolls December into a new year.
        /// </summary>
        public void StartMonth()
        {
            monthcanceled = false;
            monthlyassets = Point.Zero;

            day = 1;

            if (month < 12) month++;
            else
            {
                month = 1;
                StartNewYear();
            }
            // Calls are checked before contracts are settled, so the penalty calls made by
            // AccountContracts go out through the telephone after this check.
            telephone.CheckForCalls();
            AccountContracts();
            UpdateDetective();
            SetTankPrices();
            SetDrillingSpecialistPrice();
            SetExtinguishSpecialistPrice();
        }

        /// <summary>
        /// Each new year adds a fresh batch of contracts to the existing list and replaces the
        /// dry-out schedule with 1 to 4 or so new dates.
        /// </summary>
        public void StartNewYear()
        {
            year++;
            GenerateContracts();
            GenerateDryOuts(1, 5);
        }

        #endregion

        #region General tools

        /// <summary>
        /// Sets cash and also appends the value to the cash history that BuildAssetHistory trims.
        /// </summary>
        public void SetCash(int cash)
        {
            this.cash = cash;
            hcash.Add(cash);
        }

        public void SetInvestment(int investments)
        {
            this.investments = investments;
            hinv.Add(investments);
        }

        public void SetMarketShare()
        {
            hshare.Add(MarketShare);
        }

        /// <summary>
        /// Government and any unlisted company fall to the default branch and share red with
        /// TransOil.
        /// </summary>
        public Color GetCompanyColor()
        {
            switch (company)
            {
                case Company.TransOil:
                    return Color.Red;
                case Company.AllAmerica:
                    return Color.Green;
                case Company.InterOil:
                    return Color.Blue;
                case Company.Explora:
                    return Color.Yellow;
                default:
                    return Color.Red;
            }
        }

        #endregion

        #region Bankbook management

        /// <summary>
        /// Credits are always applied. A debit (or zero) is applied only if cash covers its
        /// absolute value, so cash never goes below zero through this path. Example: cash 3,000,000
        /// and amount -4,000,000 fails and leaves cash unchanged; amount 0 succeeds whenever cash
        /// is not negative.
        /// </summary>
        public bool MakeVerifiedTransaction(int amount)
        {
            bool makeable = false;

            if (Math.Sign(amount) == 1)
            {
                cash += amount;
                makeable = true;
            }
            else
            {
                if (cash >= Math.Abs(amount))
                {
                    cash += amount;
                    makeable = true;
                }
            }

            // The worldmap display is refreshed whether or not the transaction went through.
            worldmap.UpdateStrings();

            return makeable;
        }

        /// <summary>
        /// Applies the amount unconditionally, so cash can go negative; running costs, contract
        /// profits and penalties are booked this way.
        /// </summary>
        public void MakeAbsoluteTransaction(int amount)
        {
            cash += amount;
            worldmap.UpdateStrings();
        }

        /// <summary>
        /// Charges the running costs of both drilled and undrilled owned fields, then the tank
        /// costs, as two separate debits.
        /// </summary>
        public void AccountRunningCosts()
        {
            int costsum = GetOilfieldCosts(true) + GetOilfieldCosts(false);
            MakeAbsoluteTransaction(-costsum);
            MakeAbsoluteTransaction(-GetTankCosts());
        }

        /// <summary>
        /// Keeps each history at most 12 points: once 12 or more exist, only the newest 11 are kept
        /// before the new point is added. Example: 12 cash points become points 2..12, then the
        /// current cash becomes point 12.
        /// </summary>
        public void BuildAssetHistory()
        {
            #region Adding points to assethistory, if 12th point exists replace it with 11th

            if (hcash.Count >= 12) hcash = hcash.GetRange(hcash.Count - 11, 11);
            if (hinv.Count >= 12) hinv = hinv.GetRange(hinv.Count - 11, 11);
            if (hshare.Count >= 12) hshare = hshare.GetRange(hshare.Count - 11, 11);

            hcash.Add(this.cash);
            hinv.Add(this.investments);
            hshare.Add(MarketShare);

            #endregion
        }

        #endregion

        #region Tank management

        /// <summary>
        /// The tank at index j belongs to ContinentType j, which is the indexing every tank getter
        /// relies on.
        /// </summary>
        public void InitTanks()
        {
            this.tanks = new Tank[9];
            for (int j = 0; j < 9; j++)
            {
                tanks[j] = new Tank((ContinentType)j);
            }
        }

        public Tank GetTank(ContinentType continent)
        {
            return tanks[(int)continent];
        }

        /// <summary>
        /// Tank capacity, amount, costs and value change only if the purchase price could be paid;
        /// the price is also added to investments and the amount to this month's X counter.
        /// </summary>
        public void BuyTank(ContinentType continent, int amount, int capacity, int price, int costs)
        {
            if (MakeVerifiedTransaction(-price))
            {
                tanks[(int)continent].Amount += amount;
                tanks[(int)continent].Capacity += capacity;
                tanks[(int)continent].TotalCosts += costs;
                tanks[(int)continent].TotalValue += price;
                this.investments += price;
                monthlyassets.X += amount;
            }
        }

        /// <summary>
        /// Called on the target player. A continent without tank capacity is left untouched.
        /// </summary>
        private void AttackTanks(Continent continent)
        {
            Tank tank = tanks[(int)continent.Type];

            if (tank.Capacity > 0)
            {
                // destroy 15 - 40 % of the tank
                float percentage = (float)Tools.RandomBetween(0, 6) * 0.05f + 0.15f;
                // Capacity and content shrink by the same fraction and are truncated to int.
                // Example: a draw of 3 gives 0.30, so capacity 1,000 becomes 700 and content 600
                // becomes 420.
                tank.Capacity = (int)(tank.Capacity * (1f - percentage));
                tank.Content = (int)(tank.Content * (1f - percentage));
            }
        }

        /// <summary>
        /// Lets every tank recompute its own prices and costs; StartMonth and CPU_StartMonth call
        /// this once per month.
        /// </summary>
        private void SetTankPrices()
        {
            foreach (Tank tank in tanks)
            {
                tank.SetPricesAndCosts();
            }
        }

        /// <summary>
        /// The five totals below add up the nine tanks; the overloads that take a ContinentType
        /// read a single tank.
        /// </summary>
        public int GetTankQuantity()
        {
            int amount = 0;
            for (int i = 0; i < 9; i++)
            {
                amount += tanks[i].Amount;
            }
            return amount;
        }

        public int GetTankCapacity()
        {
            int capacity = 0;
            for (int i = 0; i < 9; i++)
            {
                capacity += tanks[i].Capacity;
            }
            return capacity;
        }

        public int GetTankContent()
        {
            int content = 0;
            for (int i = 0; i < 9; i++)
            {
                content += tanks[i].Content;
            }
            return content;
        }

        public int GetTankCosts()
        {
            int costs = 0;
            for (int i = 0; i < 9; i++)
            {
                costs += tanks[i].TotalCosts;
            }
            return costs;
        }

        public int GetTankValue()
        {
            int value = 0;
            for (int i = 0; i < 9; i++)
            {
                value += tanks[i].TotalValue;
            }
            return value;
        }

        public int GetTankQuantity(ContinentType continent)
        {
            return tanks[(int)continent].Amount;
        }

        public int GetTankCapacity(ContinentType continent)
        {
            return tanks[(int)continent].Capacity;
        }

        public int GetTankContent(ContinentType continent)
        {
            return tanks[(int)continent].Content;
        }

        public int GetTankCosts(ContinentType continent)
        {
            return tanks[(int)continent].TotalCosts;
        }

        public int GetTankValue(ContinentType continent)
        {
            return tanks[(int)continent].TotalValue;
        }

        #endregion

        #region Oilfield management

        /// <summary>
        /// Buys a field that is unowned or owned by Government, or one held by another player.
        /// Payment comes first; on success the field changes owner, leaves the sale list, adds its
        /// price to investments, increments the monthly field counter and loses its marking.
        /// </summary>
        public bool BuyOilfield(Oilfield oilfield)
        {
            if (oilfield.Owner == null || oilfield.Owner == Government)
            {
                if (MakeVerifiedTransaction(-oilfield.CurrentPrice))
                {
                    oilfield.Owner = this;
                    oilfield.IsForSale = false;
                    investments += oilfield.CurrentPrice;
                    monthlyassets.Y++;
                    oilfield.Mark(MarkingType.None);
                    return true;
                }
            }
            else
            {
                // For a field held by another player, the buyer pays first and the previous owner
                // is then paid the same CurrentPrice through SellOilfield before ownership moves.
                if (MakeVerifiedTransaction(-oilfield.CurrentPrice))
                {
                    // This must run before Owner is reassigned, because the call is made on the
                    // previous owner through oilfield.Owner.
                    oilfield.Owner.SellOilfield(oilfield);
                    oilfield.Owner = this;
                    oilfield.IsForSale = false;
                    investments += oilfield.CurrentPrice;
                    monthlyassets.Y++;
                    oilfield.Mark(MarkingType.None);
                    return true;
                }
            }

            return false;
        }

        public void AdvertiseOilfield(Oilfield oilfield)
        {
            oilfield.IsForSale = true;
        }

        /// <summary>
        /// Called on the selling owner: cash rises by CurrentPrice, investments fall by what was
        /// paid, and OriginalPrice is reset to the sale price. Example: bought for 3,000,000, sold
        /// for 5,000,000: seller cash +5,000,000, investments -3,000,000, OriginalPrice becomes
        /// 5,000,000.
        /// </summary>
        public bool SellOilfield(Oilfield oilfield)
        {
            if (MakeVerifiedTransaction(oilfield.CurrentPrice))
            {
                this.investments -= oilfield.OriginalPrice;
                oilfield.OriginalPrice = oilfield.CurrentPrice;
                oilfield.IsForSale = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Transfers ownership without any payment, yet the receiver's investments still grow by
        /// the field's CurrentPrice.
        /// </summary>
        public void ReceiveOilfield(Oilfield oilfield)
        {
            oilfield.Owner = this;
            oilfield.IsForSale = false;
            investments += oilfield.CurrentPrice;
        }

        #endregion

        #region Trading

        /// <summary>
        /// Sells at most the continent's current demand and at most what the tank holds. Example:
        /// request 500, demand 300, tank content 200 gives a sale of 200.
        /// </summary>
        public void SellOil(Continent continent, int amount, int price)
        {
            if (amount > continent.Economy.CurrentDemand)
            {
                amount = continent.Economy.CurrentDemand;
            }
            if (tanks[(int)continent.Type].Content < amount)
            {
                amount = tanks[(int)continent.Type].Content;
            }

            // Cash is raised directly rather than through a transaction method, so the worldmap
            // strings are not refreshed here.
            cash += amount * price;
            tanks[(int)continent.Type].Content -= amount;
            continent.LastMonthSellers++;
            continent.LastMonthTotalSupplies += amount;
            // After a sale this continent stays closed for the player until OpenMarkets resets the
            // flags.
            CloseMarket(continent.Type);
        }

        /// <summary>
        /// Adds one day's output of every owned field to the tank of its continent; the month
        /// length for cmonth is passed to GetDailyOil, and each field is advanced by UpdateField.
        /// </summary>
        public void ReapOil(int cmonth)
        {
            Oilfield oilfield;

            foreach (Continent continent in Worldmap.Continents)
            {
                Oilfield[,] oilfields = continent.Oilfields;

                int u = oilfields.GetUpperBound(0);
                int v = oilfields.GetUpperBound(1);

                for (int x = oilfields.GetLowerBound(0); x <= u; x++)
                {
                    for (int y = oilfields.GetLowerBound(1); y <= v; y++)
                    {
                        oilfield = oilfields[x, y];

                        if (oilfield.Owner == this)
                        {
                            // fill tanks
                            tanks[(int)continent.Type].AddOil(oilfield.GetDailyOil(Tools.GetMonthDays(cmonth)));
                            oilfield.UpdateField();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hands one random owned field to the receiver. Continents where both players own fields
        /// are preferred; if none exist, the field comes from any continent where this player owns
        /// fields.
        /// </summary>
        public void GiveawayOilfields(Player receiver)
        {
            List<Oilfield>[] assets = GetContinentalOilfields();
            List<Oilfield>[] cmtassets = receiver.GetContinentalOilfields();

            if (this.Oilfields.Count > 0)
            {
                // temp vars
                bool cmnmarket = false;
                List<int> cmnmarkets = new List<int>();
                List<int> spctmarkets = new List<int>();

                // determine where this is active and where both are active
                for (int i = 0; i < 9; i++)
                {
                    // GetContinentalOilfields leaves null slots for continents without owned
                    // fields, hence the null checks before Count.
                    if (assets[i] != null) if (assets[i].Count > 0)
                        {
                            spctmarkets.Add(i);
                        }
                    if (assets[i] != null && cmtassets[i] != null)
                        if (assets[i].Count > 0 && cmtassets[i].Count > 0)
                        {
                            cmnmarkets.Add(i);
                            cmnmarket = true;
                        }
                }

                // search for common market
                if (cmnmarket)
                {
                    // continental sale
                    int slct = cmnmarkets[Tools.RandomBetween(0, cmnmarkets.Count)];

                    if (assets[slct].Count > 0)
                    {
                        Oilfield oilfield = assets[slct][Tools.RandomBetween(0, assets[slct].Count)];
                        oilfield.Giveaway(receiver);
                    }
                }
                else
                {
                    // search for different market
                    if (spctmarkets.Count > 0)
                    {
                        int slct = spctmarkets[Tools.RandomBetween(0, spctmarkets.Count)];

                        if (assets[slct].Count > 0)
                        {
                            Oilfield oilfield = assets[slct][Tools.RandomBetween(0, assets[slct].Count)];
                            oilfield.Giveaway(receiver);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If the player owns no more fields than amount, every owned field is socialized;
        /// otherwise amount random picks are made.
        /// </summary>
        public void SocializeOilfields(int amount)
        {
            List<Oilfield> fields = Oilfields;

            if (fields.Count < amount)
            {
                amount = fields.Count;
                for (int i = 0; i < amount; i++)
                {
                    fields[i].Socialize();
                }
            }
            else if (fields.Count == amount)
            {
                for (int i = 0; i < amount; i++)
                {
                    fields[i].Socialize();
                }
            }
            else
            {
                // The owned list is rebuilt from the worldmap on each pass, so every pick sees the
                // ownership as it is after the previous Socialize.
                for (int i = 0; i < amount; i++)
                {
                    if (Oilfields.Count > 0)
                    {
                        Oilfields[Tools.RandomBetween(0, Oilfields.Count)].Socialize();
                    }
                }
            }
        }

        /// <summary>
        /// Returns nine slots indexed by ContinentType; a slot stays null unless the player owns at
        /// least one field there, so callers must check for null.
        /// </summary>
        public List<Oilfield>[] GetContinentalOilfields()
        {
            List<Oilfield>[] assets = new List<Oilfield>[9];
            Oilfield oilfield;

            foreach (Continent continent in Worldmap.Continents)
            {
                Oilfield[,] oilfields = continent.Oilfields;

                int u = oilfields.GetUpperBound(0);
                int v = oilfields.GetUpperBound(1);

                for (int x = oilfields.GetLowerBound(0); x <= u; x++)
                {
                    for (int y = oilfields.GetLowerBound(1); y <= v; y++)
                    {
                        oilfield = oilfields[x, y];

                        if (oilfield.Owner == this)
                        {
                            if (assets[(int)continent.Type] == null)
                            {
                                assets[(int)continent.Type] = new List<Oilfield>();
                            }
                            assets[(int)continent.Type].Add(oilfield);
                        }
                    }
                }
            }

            return assets;
        }

        /// <summary>
        /// Collects this player's fields on the continent that are neither burning nor damaged and
        /// sets one random field on fire; with no such field nothing happens.
        /// </summary>
        private void AttackOilfields(Continent continent)
        {
            List<Oilfield> oilfields = new List<Oilfield>();
            Oilfield oilfield;

            Oilfield[,] fields = continent.Oilfields;

            int u = fields.GetUpperBound(0);
            int v = fields.GetUpperBound(1);

            for (int x = fields.GetLowerBound(0); x <= u; x++)
            {
                for (int y = fields.GetLowerBound(1); y <= v; y++)
                {
                    oilfield = fields[x, y];

                    if (oilfield != null)
                    {
                        if (oilfield.Owner == this)
                        {
                            if (!oilfield.IsBurning && !oilfield.Damaged)
                            {
                                oilfields.Add(oilfield);
                            }
                        }
                    }
                }
            }
            if (oilfields.Count > 0)
            {
                oilfields[Tools.RandomBetween(0, oilfields.Count)].LetItBurn();
            }
        }

        /// <summary>
        /// The five totals below sum the nine per-continent overloads; drilled selects whether
        /// drilled or undrilled fields are counted.
        /// </summary>
        public int GetOilfieldQuantity(bool drilled)
        {
            int amount = 0;
            for (int i = 0; i < 9; i++)
            {
                amount += GetOilfieldQuantity((ContinentType)i, drilled);
            }
            return amount;
        }

        public int GetOilfieldEffectiveOutput(bool drilled)
        {
            int eacquisition = 0;
            for (int i = 0; i < 9; i++)
            {
                eacquisition += GetOilfieldEffectiveOutput((ContinentType)i, drilled);
            }
            return eacquisition;
        }

        public int GetOilfieldTheoreticOutput(bool drilled)
        {
            int tacquisition = 0;
            for (int i = 0; i < 9; i++)
            {
                tacquisition += GetOilfieldTheoreticOutput((ContinentType)i, drilled);
            }
            return tacquisition;
        }

        public int GetOilfieldCosts(bool drilled)
        {
            int costs = 0;
            for (int i = 0; i < 9; i++)
            {
                costs += GetOilfieldCosts((ContinentType)i, drilled);
            }
            return costs;
        }

        public int GetOilfieldValue(bool drilled)
        {
            int value = 0;
            for (int i = 0; i < 9; i++)
            {
                value += GetOilfieldValue((ContinentType)i, drilled);
            }
            return value;
        }

        /// <summary>
        /// Looks up the continent by casting the ContinentType, so the Worldmap.Continents order
        /// must match ContinentType values.
        /// </summary>
        public int GetOilfieldQuantity(ContinentType continent, bool drilled)
        {
            int fields = 0;
            Oilfield oilfield;

            Oilfield[,] oilfields = worldmap.Continents[(int)continent].Oilfields;

            int u = oilfields.GetUpperBound(0);
            int v = oilfields.GetUpperBound(1);

            for (int x = oilfields.GetLowerBound(0); x <= u; x++)
            {
                for (int y = oilfields.GetLowerBound(1); y <= v; y++)
                {
                    oilfield = oilfields[x, y];

                    if (oilfield.Owner == this && oilfield.Drilled == drilled) fields++;
                }
            }
            return fields;
        }

        public int GetOilfieldEffectiveOutput(ContinentType continent, bool drilled)
        {
            int eacquisition = 0;
            Oilfield oilfield;

            Oilfield[,] oilfields = worldmap.Continents[(int)continent].Oilfields;

            int u = oilfields.GetUpperBound(0);
            int v = oilfields.GetUpperBound(1);

            for (int x = oilfields.GetLowerBound(0); x <= u; x++)
            {
                for (int y = oilfields.GetLowerBound(1); y <= v; y++)
                {
                    oilfield = oilfields[x, y];

                    if (oilfield.Owner == this && oilfield.Drilled == drilled)
                        eacquisition += oilfield.EffectiveOutput;
                }
            }
            return eacquisition;
        }

        public int GetOilfieldTheoreticOutput(ContinentType continent, bool drilled)
        {
            int tacquisition = 0;
            Oilfield oilfield;

            Oilfield[,] oilfields = worldmap.Continents[(int)continent].Oilfields;

            int u = oilfields.GetUpperBound(0);
            int v = oilfields.GetUpperBound(1);

            for (int x = oilfields.GetLowerBound(0); x <= u; x++)
            {
                for (int y = oilfields.GetLowerBound(1); y <= v; y++)
                {
                    oilfield = oilfields[x, y];

                    if (oilfield.Owner == this && oilfield.Drilled == drilled)
                        tacquisition += oilfield.TheoreticOutput;
                }
            }
            return tacquisition;
        }

        public int GetOilfieldCosts(ContinentType continent, bool drilled)
        {
            int costs = 0;
            Oilfield oilfield;

            Oilfield[,] oilfields = worldmap.Continents[(int)continent].Oilfields;

            int u = oilfields.GetUpperBound(0);
            int v = oilfields.GetUpperBound(1);

            for (int x = oilfields.GetLowerBound(0); x <= u; x++)
            {
                for (int y = oilfields.GetLowerBound(1); y <= v; y++)
                {
                    oilfield = oilfields[x, y];

                    if (oilfield.Owner == this && oilfield.Drilled == drilled)
                        costs += oilfield.Costs;
                }
            }
            return costs;
        }

        /// <summary>
        /// Value is the sum of the prices paid (OriginalPrice), not current market prices.
        /// </summary>
        public int GetOilfieldValue(ContinentType continent, bool drilled)
        {
            int value = 0;
            Oilfield oilfield;

            Oilfield[,] oilfields = worldmap.Continents[(int)continent].Oilfields;

            int u = oilfields.GetUpperBound(0);
            int v = oilfields.GetUpperBound(1);

            for (int x = oilfields.GetLowerBound(0); x <= u; x++)
            {
                for (int y = oilfields.GetLowerBound(1); y <= v; y++)
                {
                    oilfield = oilfields[x, y];

                    if (oilfield.Owner == this && oilfield.Drilled == drilled)
                        value += oilfield.OriginalPrice;
                }
            }
            return value;
        }

        #endregion

        #region Contract management

        public void ActivateContract(Contract contract)
        {
            contract.Activate();
        }

        private void ExpireContract(Contract contract)
        {
            contract.Expire();
        }

        /// <summary>
        /// Settles active contracts once per month. A contract past its end month is expired first.
        /// Otherwise the supply rate is taken from the tank and the profit booked; a shortfall
        /// aborts the contract, books the penalty even if cash goes negative, and places a penalty
        /// call.
        /// </summary>
        public void AccountContracts()
        {
            for (int i = 0; i < contracts.Count; i++)
            {
                Contract c = contracts[i];

                if(c.State == DeliveryContractState.Active)
                {
                    if (ValidateContract(c))
                    {
                        if (tanks[(int)c.Continent].Content >= c.SupplyRate)
                        {
                            tanks[(int)c.Continent].Content -= c.SupplyRate;
                            MakeAbsoluteTransaction(c.Profit);
                        }
                        else
                        {
                            c.Abort();
                            MakeAbsoluteTransaction(-c.Penalty);
                            telephone.MakeDirectPhoneCall(new TelephoneCall(CallType.Penalty, c.Continent, c));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Contracts store their end as a month index year * 12 + month. Example: year 1, month 3
        /// gives 15; a contract with To.Y of 15 is expired now and never settled again.
        /// </summary>
        private bool ValidateContract(Contract contract)
        {
            if (year * 12 + month < contract.To.Y)
            {
                return true;
            }
            else
            {
                ExpireContract(contract);
                return false;
            }
        }

        /// <summary>
        /// Checked every day for human players; an available contract is offered by phone on the
        /// exact day and month index stored in ShowTime.
        /// </summary>
        public void BrowseContracts()
        {
            foreach (Contract c in contracts)
            {
                if (c.State == DeliveryContractState.Available && c.ShowTime.X == day && c.ShowTime.Y == year * 12 + month)
                {
                    telephone.MakeDirectPhoneCall(new TelephoneCall(CallType.Contract, c.Continent, c));
                }
            }
        }

        /// <summary>
        /// Creates 5 or more new offers, each with a random show day, valid month, duration, supply
        /// rate and demand; continents come from GetFittingContracts.
        /// </summary>
        private void GenerateContracts()
        {
            int amount = Tools.RandomBetween(5, 11);
            List<ContinentType> continents = GetFittingContracts(amount);

            for (int i = 0; i < amount; i++)
            {
                // random values for time constraints
                int showday = Tools.RandomBetween(2, 26);
                int validmonth = Tools.RandomBetween(1, 13);           // +1 in year are included into end-parameter

                // random values for delivery contract
                int duration = Tools.RandomBetween(0, 4);
                // Supply rate, worth and penalty are drawn in thousands and multiplied by 1000
                // when the contract is built.
                int supplyrate = Tools.RandomBetween(250, 800);
                int prospectivedemand = Tools.RandomBetween(8, 19);
                int prospectiveworth = supplyrate * prospectivedemand;

                // income costs 
                int penalty = (int)((float)prospectiveworth * (float)((duration + 1) * 6) * Tools.RandomBetween(0.08f, 0.12f));

                // Example: supply rate 500 and demand 10 give worth 5,000; duration 1 gives (1 +
                // 1) * 6 = 12; with factor 0.1 the penalty is 5,000 * 12 * 0.1 = 6,000, stored as
                // 6,000,000 with supply rate 500,000 and worth 5,000,000.
                contracts.Add(new Contract(continents[i], (ContractDuration)duration, supplyrate * 1000, prospectiveworth * 1000, penalty * 1000, showday, OI2.Year * 12 + validmonth));
            }
        }

        /// <summary>
        /// Picks one continent per contract. With member markets, roughly 3 in 10 picks come from a
        /// continent where the player owns fields; the rest, and all picks without member markets,
        /// are random among the nine.
        /// </summary>
        private List<ContinentType> GetFittingContracts(int amount)
        {
            List<Continent> available = GetMemberMarkets();
            List<ContinentType> fitting = new List<ContinentType>();

            for (int i = 0; i < amount; i++)
            {
                if (available.Count > 0) // member markets found
                {
                    if (Tools.RandomBetween(0, 10) < 3) // 30% probabilty for fit contracts
                        fitting.Add(available[Tools.RandomBetween(0, available.Count)].Type);
                    else // 70% probabilty for random contracts
                        fitting.Add((ContinentType)Tools.RandomBetween(0, 9));
                }
                else // random contracts only!
                    fitting.Add((ContinentType)Tools.RandomBetween(0, 9));
            }

            return fitting;
        }

        /// <summary>
        /// Replaces the whole dry-out schedule; each point gets a day from 4 and a month from 1
        /// upward.
        /// </summary>
        private void GenerateDryOuts(int min, int max)
        {
            dryouts.Clear();
            int sum = Tools.RandomBetween(min, max);

            // generate dryouts
            for (int i = 0; i < sum; i++)
            {
                dryouts.Add(new Point(Tools.RandomBetween(4, 25), Tools.RandomBetween(1, 13)));
            }
        }

        /// <summary>
        /// Run daily for human players. Each matching scheduled point dries out one random active
        /// field and reports it by phone; with no active fields the date passes without effect.
        /// </summary>
        private void CheckForDryOuts()
        {
            foreach (Point p in dryouts)
            {
                if (p.X == day && p.Y == month)
                {
                    List<Oilfield> oilfields = ActiveOilfields;

                    if (oilfields.Count > 0)
                    {
                        Oilfield o = oilfields[Tools.RandomBetween(0, oilfields.Count)];
                        o.DryOut();
                        telephone.MakeDirectPhoneCall(new TelephoneCall(CallType.DryOut, o.Continent.Type, company));
                    }
                }
            }
        }

        public int GetContractCapacity()
        {
            int result = 0;

            for (int i = 0; i < 9; i++)
            {
                result += GetContractCapacity((ContinentType)i);
            }

            return result;
        }

        public int GetContractCapacity(ContinentType continent)
        {
            int result = 0;

            foreach (Contract c in contracts)
            {
                if (c.State == DeliveryContractState.Active && c.Continent == continent)
                {
                    result += c.SupplyRate;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the single active contract duration across all continents, 0 if there is none,
        /// and -1 if any continent has more than one active contract or more than one continent has
        /// one.
        /// </summary>
        public int GetContractDuration()
        {
            int duration = 0;
            bool discovered = false;

            for (int i = 0; i < 9; i++)
            {
                if (GetContractDuration((ContinentType)i) == -1)
                {
                    return -1;
                }
                else
                {
                    if (GetContractDuration((ContinentType)i) > 0)
                    {
                        if (discovered)
                        {
                            return -1;
                        }
                        else
                        {
                            discovered = true;
                            duration = GetContractDuration((ContinentType)i);
                        }
                    }
                }
            }

            return duration;
        }

        /// <summary>
        /// Returns 6, 12, 18 or 24 for one active contract on the continent, 0 for none, and -1 as
        /// soon as a second active contract is found.
        /// </summary>
        public int GetContractDuration(ContinentType continent)
        {
            int duration = 0;
            bool discovered = false;

            foreach (Contract c in contracts)
            {
                if (c.State == DeliveryContractState.Active && c.Continent == continent)
                {
                    if (!discovered)
                    {
                        switch (c.Duration)
                        {
                            case ContractDuration.Months6:
                                duration = 6;
                                break;
                            case ContractDuration.Months12:
                                duration = 12;
                                break;
                            case ContractDuration.Months18:
                                duration = 18;
                                break;
                            case ContractDuration.Months24:
                                duration = 24;
                                break;
                        }
                        discovered = true;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            return duration;
        }

        public int GetContractPenalty()
        {
            int result = 0;

            for (int i = 0; i < 9; i++)
            {
                result += GetContractPenalty((ContinentType)i);
            }

            return result;
        }

        public int GetContractPenalty(ContinentType continent)
        {
            int result = 0;

            foreach (Contract c in contracts)
            {
                if (c.State == DeliveryContractState.Active && c.Continent == continent)
                {
                    result += c.Penalty;
                }
            }

            return result;
        }

        public int GetContractProfit()
        {
            int result = 0;

            for (int i = 0; i < 9; i++)
            {
                result += GetContractProfit((ContinentType)i);
            }

            return result;
        }

        public int GetContractProfit(ContinentType continent)
        {
            int result = 0;

            foreach (Contract c in contracts)
            {
                if (c.State == DeliveryContractState.Active && c.Continent == continent)
                {
                    result += c.Profit;
                }
            }

            return result;
        }

        #endregion

        #region Sabotage management

        /// <summary>
        /// The job is recorded only after its price is paid.
        /// </summary>
        public bool MakeSabotage(SabotageJob job)
        {
            if (MakeVerifiedTransaction(-job.Price))
            {
                sabotagejobs.Add(job);
                office.UpdateStrings();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rejects a job if this player already has an active one with the same target, attack type
        /// and continent.
        /// </summary>
        public bool ValidateSabotage(SabotageJob job)
        {
            foreach (SabotageJob j in sabotagejobs)
            {
                if (j.Active && j.TargetPlayer == job.TargetPlayer && j.Type == job.Type && j.Continent == job.Continent)
                {
                    return false;
                }
            }
            return true;
        }

        public void CancelAllSabotageJobs()
        {
            foreach (SabotageJob j in sabotagejobs) { j.Cancel(); }
        }

        /// <summary>
        /// Runs every active job; inactive ones remain in the list untouched.
        /// </summary>
        public void ExecuteAttacks()
        {
            foreach (SabotageJob j in sabotagejobs)
            {
                if (j.Active) j.Execute();
            }
        }

        /// <summary>
        /// Called on the target. The job first passes an attackability check and a 65 in 100 draw,
        /// then a 0..999 draw decides capture: with a detective the threshold is 650 /
        /// StartDuration, without it 150 / StartDuration (integer division). Example: StartDuration
        /// 2 gives 325 or 75, about 32.5% or 7.5%.
        /// </summary>
        public bool TryToHarm(SabotageJob job)
        {
            if (IsTargetAttackable(job) && Tools.RandomBetween(0, 100) < 65)
            {
                int chance = Tools.RandomBetween(0, 1000);

                if (hasdetective)
                {
                    if (chance < 650 / job.StartDuration)
                        CatchSaboteur(job);
                    else
                    {
                        HarmAssets(job);
                        return true;
                    }
                }
                else
                {
                    if (chance < 150 / job.StartDuration)
                        CatchSaboteur(job);
                    else
                    {
                        HarmAssets(job);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Cancels the job, sends a court call to the employer and a receiving call to this target,
        /// publishes a court sentence for the next round, and judges a CPU employer at once through
        /// the static Court.Judgment.
        /// </summary>
        private void CatchSaboteur(SabotageJob job)
        {
            job.Cancel();
            job.EmployerPlayer.Telephone.MakeDirectPhoneCall(new TelephoneCall(CallType.Court, job.Continent, job.TargetPlayer.Company, job));
            telephone.MakeDirectPhoneCall(new TelephoneCall(CallType.Receiving, job.Continent, job.EmployerPlayer.Company));
            Player.Newspaper.PublishArticle(new GameEvent(EventType.CourtSentence, job.Continent, job.EmployerPlayer.Company, OI2.Round + 1, 1));

            if (job.EmployerPlayer.IsCPU)
            {
                global::OI2.Court.Judgment(job);
            }
        }

        /// <summary>
        /// Applies the damage for the job's type on its continent, informs this target by phone
        /// and, for field and tank attacks, by newspaper next round; every branch counts a success
        /// for the employer.
        /// </summary>
        private void HarmAssets(SabotageJob job)
        {
            Continent continent = worldmap.Continents[(int)job.Continent];

            switch (job.Type)
            {
                case AttackType.Oilfields:
                    AttackOilfields(continent);
                    telephone.MakeDirectPhoneCall(new TelephoneCall(CallType.Burning, job.Continent, job.EmployerPlayer.Company));
                    Player.Newspaper.PublishArticle(new GameEvent(EventType.OilFieldBurns, job.Continent, job.TargetPlayer.Company, OI2.Round + 1, 1));
                    break;
                case AttackType.Tanks:
                    AttackTanks(continent);
                    telephone.MakeDirectPhoneCall(new TelephoneCall(CallType.Catastrophe, job.Continent, job.EmployerPlayer.Company));
                    Player.Newspaper.PublishArticle(new GameEvent(EventType.TankBurns, job.Continent, job.TargetPlayer.Company, OI2.Round + 1, 1));
                    break;
                case AttackType.Prices:
                    continent.Economy.PriceFluctuation(OI2.Round, Period.OneMonth, -1f);
                    telephone.MakeDirectPhoneCall(new TelephoneCall(CallType.PriceAttack, job.Continent));
                    break;
                case AttackType.Demands:
                    continent.Economy.DemandFluctuation(OI2.Round, Period.OneMonth, -1f);
                    telephone.MakeDirectPhoneCall(new TelephoneCall(CallType.DemandAttack, job.Continent));
                    break;
            }
            job.EmployerPlayer.SabotageSucceeded++;
        }

        /// <summary>
        /// Field attacks need a healthy owned field on the continent and tank attacks need tank
        /// capacity there; price and demand attacks are always possible.
        /// </summary>
        public bool IsTargetAttackable(SabotageJob job)
        {
            if (job.Type == AttackType.Oilfields)
            {
                Oilfield oilfield;
                Oilfield[,] fields = worldmap.Continents[(int)job.Continent].Oilfields;

                int u = fields.GetUpperBound(0);
                int v = fields.GetUpperBound(1);

                for (int x = fields.GetLowerBound(0); x <= u; x++)
                {
                    for (int y = fields.GetLowerBound(1); y <= v; y++)
                    {
                        oilfield = fields[x, y];
                        if (oilfield != null)
                        {
                            if (oilfield.Owner == this && !oilfield.IsBurning && !oilfield.Damaged)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
            else if (job.Type == AttackType.Tanks)
            {
                if (tanks[(int)job.Continent].Capacity > 0)
                {
                    return true;
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts a detective for duration months once the price is paid.
        /// </summary>
        public bool EngageDetective(int duration, int price)
        {
            if (MakeVerifiedTransaction(-price))
            {
                hasdetective = true;
                detectiveruntime = duration;
                office.UpdateStrings();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts down once per month; the detective leaves when the counter is at 1. Example:
        /// duration 3 lasts through two month starts (3 to 2, 2 to 1) and is gone at the third.
        /// </summary>
        public void UpdateDetective()
        {
            if (hasdetective)
            {
                if (detectiveruntime > 1)
                {
                    detectiveruntime--;
                }
                else
                {
                    hasdetective = false;
                }
            }
        }

        #endregion

        #region Specialists

        /// <summary>
        /// Investments are divided by 25,000,000 (integer) and clamped to 0..11. Example:
        /// 60,000,000 gives 2, so the drill price is drawn from 1,900 to 3,201 thousand; the
        /// extinguisher range becomes 650 to 850 thousand.
        /// </summary>
        public void SetDrillingSpecialistPrice()
        {
            int priceadjustment = (int)MathHelper.Clamp(investments / 25000000, 0f, 11f);
            drillspecprice = Tools.RandomBetween(1500 + priceadjustment * 200, 2801 + priceadjustment * 200) * 1000;
        }

        public void SetExtinguishSpecialistPrice()
        {
            int priceadjustment = (int)MathHelper.Clamp(investments / 25000000, 0f, 11f);
            extspecprice = Tools.RandomBetween(400 + priceadjustment * 125, 600 + priceadjustment * 125) * 1000;
        }

        #endregion

        #region Market

        /// <summary>
        /// A concession costs a fixed 2,000,000 and is granted only if that can be paid.
        /// </summary>
        public bool AquireConcession(ContinentType type)
        {
            const int concession = 2000000;
            if (MakeVerifiedTransaction(-concession))
            {
                concessions[(int)type] = true;
                return true;
            }
            return false;
        }

        public bool HasConcession(ContinentType type)
        {
            return concessions[(int)type];
        }

        public bool IsMarketOpen(ContinentType type)
        {
            return !marketstate[(int)type];
        }

        /// <summary>
        /// SellOil closes the market on each sale; OpenMarkets reopens all nine.
        /// </summary>
        public void CloseMarket(ContinentType type)
        {
            marketstate[(int)type] = true;
        }

        public void OpenMarkets()
        {
            for (int i = 0; i < marketstate.Length; i++)
            {
                marketstate[i] = false;
            }
        }

        #endregion

        #region Office actions

        /// <summary>
        /// The price is redrawn after hiring, so the next specialist may cost a different amount.
        /// </summary>
        public bool EmployDrillingSpecialist()
        {
            if (MakeVerifiedTransaction(-drillspecprice))
            {
                SetDrillingSpecialistPrice();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The caller supplies the price; the stored extinguisher price is only redrawn afterwards.
        /// </summary>
        public bool EngageExtinguisher(int price)
        {
            if (MakeVerifiedTransaction(-price))
            {
                SetExtinguishSpecialistPrice();
                office.UpdateStrings();
                return true;
            }
            return false;
        }

        public bool AquireExpertise(int price)
        {
            if (MakeVerifiedTransaction(-price))
            {
                return true;
            }
            return false;
        }

        #endregion

        #region government actions

        /// <summary>
        /// Static: advances every Government-owned field by UpdateField once per day of the
        /// Government month, since Government never runs AddDay and ReapOil.
        /// </summary>
        public static void UpdateGovernmentOilfields()
        {
            Oilfield oilfield;

            foreach (Continent continent in Worldmap.Continents)
            {
                Oilfield[,] oilfields = continent.Oilfields;

                int u = oilfields.GetUpperBound(0);
                int v = oilfields.GetUpperBound(1);

                for (int x = oilfields.GetLowerBound(0); x <= u; x++)
                {
                    for (int y = oilfields.GetLowerBound(1); y <= v; y++)
                    {
                        oilfield = oilfields[x, y];

                        if (oilfield.Owner != null && oilfield.Owner == Government)
                        {
                            for (int m = 0; m < Tools.GetMonthDays(Government.Month); m++)
                            {
                                oilfield.UpdateField();
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Bankrupt management

        /// <summary>
        /// Marks the player bankrupt, cancels every sabotage job, socializes all owned fields,
        /// destroys all tanks and sets investments to 0; afterwards AddDay no longer reaps oil.
        /// </summary>
        public void Bankrupt()
        {
            isbankrupted = true;
            CancelAllSabotageJobs();

            foreach (Oilfield o in Oilfields)
            {
                o.Socialize();
            }
            foreach (Tank t in tanks)
            {
                t.Destroy();
            }
            investments = 0;
        }

        /// <summary>
        /// True only if more than months entries exist and each of the newest months values is
        /// -5,000,000 or lower. Example: months 3 and six entries checks entries 5, 4 and 3.
        /// </summary>
        public bool AreLastMonthsRuined(int months)
        {
            if (rcash.Count > months)
            {
                for (int i = rcash.Count - 1; i > rcash.Count - months - 1; i--)
                {
                    if (rcash[i] > -5000000) // both, investors and bank, don't support company, if company misses 5M in a month
                    {
                        return false;
                    }
                }

                return true;
            }
            return false;
        }

        #endregion

        #region CPU actions

        /// <summary>
        /// CPU month start: same calendar and price steps as StartMonth, but the month is marked
        /// canceled immediately, no calls or contracts are processed, and bankruptcy is checked
        /// first.
        /// </summary>
        public void CPU_StartMonth()
        {
            monthcanceled = true;
            monthlyassets = Point.Zero;

            day = 1;

            if (month < 12)
            {
                month++;
            }
            else
            {
                month = 1;
                StartNewYear();
            }

            CheckCPUBankrupted();

            UpdateDetective();
            SetTankPrices();
            SetDrillingSpecialistPrice();
            SetExtinguishSpecialistPrice();

            // Runs the first five days of the month at once, reaping oil for them.
            for(int i = 0; i < 5; i++)
            {
                AddDay();
            }
        }

        /// <summary>
        /// Pays for extinguishing burning fields in the OpenBurningOilfields order; higher
        /// intelligence pays more and passes a lower value to Extinguish.
        /// </summary>
        public void CPU_CheckForBurningOilfields()
        {
            List<Oilfield> burningOilfields = OpenBurningOilfields;

            if (burningOilfields.Count > 0)
            {
                switch (intelligence)
                {
                    case Intelligence.Rookie:
                        // The loop limit is redrawn on every iteration, so a Rookie may stop after
                        // any number of fields.
                        for (int i = 0; i < Tools.RandomBetween(1, burningOilfields.Count); i++)
                        {
                            if (MakeVerifiedTransaction(-Tools.RandomBetween(100000, 250000)))
                            {
                                burningOilfields[i].Extinguish(Tools.RandomBetween(0.35f, 0.85f));
                            }
                        }
                        break;
                    case Intelligence.Skilled:
                        for (int i = 0; i < burningOilfields.Count; i++)
                        {
                            if (MakeVerifiedTransaction(-Tools.RandomBetween(200000, 350000)))
                            {
                                burningOilfields[i].Extinguish(Tools.RandomBetween(0.15f, 0.65f));
                            }
                        }
                        break;
                    case Intelligence.Master:
                        for (int i = 0; i < burningOilfields.Count; i++)
                        {
                            if (MakeVerifiedTransaction(-Tools.RandomBetween(300000, 450000)))
                            {
                                burningOilfields[i].Extinguish(Tools.RandomBetween(0.05f, 0.35f));
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Drills every healthy undrilled owned field whose random drilling cost can be paid;
        /// fields that cannot be paid stay undrilled.
        /// </summary>
        public void CPU_CheckForUndrilledOilfields()
        {
            foreach (Oilfield o in DrillableOilfields)
            {
                if (MakeVerifiedTransaction(-Tools.RandomBetween(250000, 500000)))
                {
                    o.Drilled = true;
                }
            }
        }

        /// <summary>
        /// On each continent the CPU offers its full tank content at the current price with a 90,
        /// 92 or 95 in 100 chance by intelligence; SellOil cuts the amount to demand and content.
        /// </summary>
        public void CPU_SellOil()
        {
            foreach (Continent continent in Worldmap.Continents)
            {
                switch (intelligence)
                {
                    case Intelligence.Rookie:
                        if (Tools.RandomBetween(0, 100) < 90)
                        {
                            SellOil(continent, tanks[(int)continent.Type].Content, continent.Economy.CurrentPrice);
                        }
                        break;
                    case Intelligence.Skilled:
                        if (Tools.RandomBetween(0, 100) < 92)
                        {
                            SellOil(continent, tanks[(int)continent.Type].Content, continent.Economy.CurrentPrice);
                        }
                        break;
                    case Intelligence.Master:
                        if (Tools.RandomBetween(0, 100) < 95)
                        {
                            SellOil(continent, tanks[(int)continent.Type].Content, continent.Economy.CurrentPrice);
                        }
                        break;
                }
            }

            // Decides whether later purchases in BuySomeOilfields also pay for a drilling
            // specialist.
            cpudrillspec = cash > 12500000;
        }

        /// <summary>
        /// Without member markets the CPU enters its first market. Otherwise it expands when it has
        /// over 10,000,000 and did not stay last month, expands when coverage is weak after enough
        /// rounds, or else buys more fields in member markets that are profitable and short of
        /// demand.
        /// </summary>
        public void CPU_BuyOilfields()
        {
            Continent continent = null;
            List<Oilfield> oilfields = null;
            List<Continent> memberMarkets = GetMemberMarkets();

            if (memberMarkets.Count == 0)
            {
                continent = GetFirstMarket();
                oilfields = GetAvailableOilfields(continent);

                if (continent != null)
                {
                    AquireConcession(continent.Type);
                    BuySomeOilfields(continent, oilfields);
                }
            }
            else
            {
                // market expansion, will leave the CPU with enough money to extend its market
                if (cash > 10000000 && !cpustay)
                {
                    ExpandMarket();
                    cpustay = true;
                }
                else
                {
                    // The round gate is 4 + (6 - 2 * intelligence value); an intelligence value of
                    // 1 needs round 9 or later. ExpandMarket runs only if the other conditions
                    // hold.
                    if ((GetAverageCostCovering() < 1.5f && cash > 4000000) || ((!HasMinimumCoverage(Tools.RandomBetween(5, 12)) && cash > 20000000))
                        && OI2.Round > 4 + (6 - 2 * ((int)intelligence)) && ExpandMarket())
                    {
                        // market has been expanded
                    }
                    else
                    {
                        cpustay = false;
                        // A member market qualifies if its cost covering exceeds 2 and drilled
                        // output is below demand; buying there sets cpustay, so the next month
                        // skips the 10,000,000 expansion branch.
                        foreach (Continent memberMarket in memberMarkets)
                        {
                            if (GetCostCovering(memberMarket) > 2 && GetOilfieldTheoreticOutput(memberMarket.Type, true) < memberMarket.Economy.CurrentDemand)
                            {
                                oilfields = GetAvailableOilfields(memberMarket);
                                BuySomeOilfields(memberMarket, oilfields);
                                cpustay = true; // stay an extra month inside the market, CPU will leave the market if supply is reached
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each continent with owned fields, compares the fields' theoretical output plus
        /// current tank content with tank capacity and buys enough 500,000 units to cover the gap.
        /// </summary>
        public void CPU_UpgradeTanks()
        {
            List<Oilfield>[] assets = GetContinentalOilfields();

            for (int i = 0; i < 9; i++)
            {
                if (assets[i] != null)
                {
                    int eacquisition = 0;

                    foreach (Oilfield o in assets[i])
                    {
                        eacquisition += o.TheoreticOutput;
                    }
                    eacquisition += tanks[i].Content;

                    if (eacquisition > 0 && eacquisition > tanks[i].Capacity)
                    {
                        int difference = eacquisition - tanks[i].Capacity;
                        // Example: a gap of 1,200,000 gives 1,200,000 / 500,000 + 1 = 3 units,
                        // adding 1,500,000 capacity.
                        int amount = difference / 500000 + 1;

                        // Price and running cost use the first entry of the tank's price and cost
                        // tables, multiplied by the unit count.
                        BuyTank((ContinentType)i, amount, amount * 500000, tanks[i].Prices[0] * amount, tanks[i].Costs[0] * amount);
                    }
                }
            }
        }

        /// <summary>
        /// Picks a human target: the richest one 65 times in 100, otherwise a random one. Jobs
        /// target a random continent where that player owns fields.
        /// </summary>
        public void CPU_Sabotage()
        {
            Player player = null;

            if (Tools.RandomBetween(0, 100) < 65)
                player = GetBestPlayer();
            else
                player = GetRandomPlayer();

            int jobs;
            // After the first year there is a 20 in 100 chance of trying two jobs in one month.
            if (OI2.Year > 0 && Tools.RandomBetween(0, 100) < 20)
                jobs = 2;
            else
                jobs = 1;

            if (player != null)
            {
                List<Continent> markets = player.GetMemberMarkets();
                int cpus = OI2.CountCPUs();
                if (markets.Count > 0 && cpus > 0)
                {
                    for (int i = 0; i < jobs; i++)
                    {
                        switch (OI2.Year)
                        {
                            // first year, less aggression, start more targeted attacks (limited to 1 turn)
                            case 0:
                                // Chances shrink with the number of CPUs through integer division:
                                // with two CPUs the first-year threshold is 25 / 2 = 12.
                                if (Tools.RandomBetween(0, 100) < 25 / cpus)
                                {
                                    int start;

                                    if (Tools.RandomBetween(0, 100) < 30) start = 1; else start = Tools.RandomBetween(1, 3);

                                    sabotagejobs.Add(new SabotageJob(start, this, player, (AttackType)Tools.RandomBetween(0, 2), markets[Tools.RandomBetween(0, markets.Count)].Type));
                                }
                                break;
                            // second year, more aggression, start externally initiated attacks
                            case 1:
                                if (Tools.RandomBetween(0, 100) < 35 / cpus)
                                {
                                    sabotagejobs.Add(new SabotageJob(Tools.RandomBetween(1, 3), this, player, (AttackType)Tools.RandomBetween(0, 2), markets[Tools.RandomBetween(0, markets.Count)].Type));
                                }
                                break;
                            // last year, no rest, start external attacks
                            case 2:
                                if (Tools.RandomBetween(0, 100) < 50 / cpus)
                                {
                                    sabotagejobs.Add(new SabotageJob(Tools.RandomBetween(1, 4), this, player, (AttackType)Tools.RandomBetween(0, 2), markets[Tools.RandomBetween(0, markets.Count)].Type));
                                }
                                break;
                            default:
                                if (Tools.RandomBetween(0, 100) < 70 / cpus)
                                {
                                    // attack in any later year
                                    sabotagejobs.Add(new SabotageJob(Tools.RandomBetween(2, 4), this, player, (AttackType)Tools.RandomBetween(0, 2), markets[Tools.RandomBetween(0, markets.Count)].Type));
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only reacts when important calls are pending; Master always hires, the others with 8 or
        /// 6 in 10 odds.
        /// </summary>
        public void CPU_Detective()
        {
            if (telephone.GetImportantCalls().Count > 0)
            {
                switch (intelligence)
                {
                    case Intelligence.Rookie:
                        if (Tools.RandomBetween(0, 10) < 6) EngageDetective();
                        break;
                    case Intelligence.Skilled:
                        if (Tools.RandomBetween(0, 10) < 8) EngageDetective();
                        break;
                    case Intelligence.Master:
                        EngageDetective();
                        break;
                }
            }
        }

        /// <summary>
        /// Plays out the rest of the month, logs closing cash for the bankruptcy check and runs
        /// this CPU's sabotage jobs; the turn is not passed here.
        /// </summary>
        public void CPU_FinishMonth()
        {
            AddDays(Tools.GetMonthDays(month) - day + 1);
            rcash.Add(cash);
            ExecuteAttacks();
        }

        /// <summary>
        /// Enters a new market by buying its concession and some fields; false if no continent is
        /// left to enter.
        /// </summary>
        private bool ExpandMarket()
        {
            Continent mc = GetExpandMarket();
            if (mc != null)
            {
                AquireConcession(mc.Type);
                BuySomeOilfields(mc, GetAvailableOilfields(mc));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Buys fields from the front of the list until the per-intelligence cap is reached, the
        /// list is empty or a purchase would leave cash at or below the minimum deposit. The list
        /// passed in is consumed.
        /// </summary>
        private void BuySomeOilfields(Continent continent, List<Oilfield> oilfields)
        {
            int oilfieldsBought = 0;
            int maxOilfields = 0;
            int mindeposit = 500000;
            bool gosuperstate = false;

            switch (intelligence)
            {
                case Intelligence.Rookie:
                    maxOilfields = 4;
                    // Example: running costs 2,000,000 for a Rookie give 1,600,000 + 500,000 =
                    // 2,100,000 that must remain after each purchase.
                    mindeposit = (int)(TotalRunningCosts * 0.8f) + 500000;
                    break;
                case Intelligence.Skilled:
                    maxOilfields = 5;
                    mindeposit = (int)(TotalRunningCosts * 0.6f) + 500000;
                    break;
                case Intelligence.Master:
                    maxOilfields = 6;
                    mindeposit = (int)(TotalRunningCosts * 0.4f) + 500000;
                    break;
                default:
                    maxOilfields = 4;
                    break;
            }

            while (!gosuperstate)
            {
                if (oilfields.Count > 0 && oilfieldsBought < maxOilfields)
                {
                    // The deposit check guarantees cash exceeds the price, so the verified payment
                    // in BuyOilfield succeeds and the loop always progresses.
                    if (cash - oilfields[0].CurrentPrice > mindeposit)
                    {
                        if (BuyOilfield(oilfields[0]))
                        {
                            // CPU purchases are marked drilled immediately instead of going
                            // through a separate drilling step.
                            oilfields[0].Drilled = true;

                            if (cpudrillspec)
                            {
                                switch (intelligence)
                                {
                                    case Intelligence.Rookie:
                                        MakeVerifiedTransaction(-Tools.RandomBetween(1750000, 2500000));
                                        break;
                                    case Intelligence.Skilled:
                                        MakeVerifiedTransaction(-Tools.RandomBetween(2000000, 2750000));
                                        break;
                                    default:
                                        MakeVerifiedTransaction(-Tools.RandomBetween(2250000, 3000000));
                                        break;
                                }
                            }

                            oilfields.RemoveAt(0);
                            oilfieldsBought++;
                        }
                    }
                    else gosuperstate = true;
                }
                else gosuperstate = true;
            }
        }

        /// <summary>
        /// Lists all nine continents, or only those where the player owns no field when newmarket
        /// is true, ordered by MarketPriceComparer.
        /// </summary>
        private List<Continent> CompareMarkets(bool newmarket)
        {
            List<Continent> markets = new List<Continent>();

            for (int i = 0; i < 9; i++)
            {
                if (newmarket)
                {
                    if (!HasOilfieldInMarket(Worldmap.Continents[i]))
                    {
                        markets.Add(Worldmap.Continents[i]);
                    }
                }
                else
                {
                    markets.Add(Worldmap.Continents[i]);
                }
            }

            markets.Sort(new MarketPriceComparer());
            return markets;
        }

        /// <summary>
        /// The first market is picked from a middle band of the price ordering; the band moves
        /// toward the front as intelligence rises.
        /// </summary>
        private Continent GetFirstMarket()
        {
            switch (intelligence)
            {
                case Intelligence.Rookie:
                    return CompareMarkets(false)[Tools.RandomBetween(4, 6)];
                case Intelligence.Skilled:
                    return CompareMarkets(false)[Tools.RandomBetween(3, 5)];
                default:
                    return CompareMarkets(false)[Tools.RandomBetween(2, 4)];
            }
        }

        /// <summary>
        /// Picks among the unentered continents by position in the price ordering; the bands depend
        /// on how many are left, and with none left null is returned.
        /// </summary>
        private Continent GetExpandMarket()
        {
            List<Continent> markets = CompareMarkets(true);

            if (markets.Count > 5)
            {
                switch (intelligence)
                {
                    case Intelligence.Rookie:
                        return markets[Tools.RandomBetween(3, 6)];
                    case Intelligence.Skilled:
                        return markets[Tools.RandomBetween(3, 5)];
                    default:
                        return markets[Tools.RandomBetween(1, 3)];
                }
            }
            else if (markets.Count > 3)
            {
                switch (intelligence)
                {
                    case Intelligence.Rookie:
                        return markets[Tools.RandomBetween(2, 4)];
                    case Intelligence.Skilled:
                        return markets[Tools.RandomBetween(1, 3)];
                    default:
                        return markets[Tools.RandomBetween(1, 3)];
                }
            }
            else if (markets.Count > 0)
            {
                return markets[Tools.RandomBetween(0, markets.Count)];
            }
            
            return null;
        }

        /// <summary>
        /// Continents where the player owns at least one field, ordered by MarketCostCoverComparer
        /// for this player.
        /// </summary>
        public List<Continent> GetMemberMarkets()
        {
            List<Continent> markets = new List<Continent>();

            for (int i = 0; i < 9; i++)
            {
                if (HasOilfieldInMarket(Worldmap.Continents[i]))
                {
                    markets.Add(Worldmap.Continents[i]);
                }
            }

            markets.Sort(new MarketCostCoverComparer(this));
            return markets;
        }

        /// <summary>
        /// Fields on the continent that are unowned or held by Government, ordered by
        /// OilfieldRentabilityComparer; BuySomeOilfields buys from the front of this order.
        /// </summary>
        private List<Oilfield> GetAvailableOilfields(Continent continent)
        {
            List<Oilfield> oilfields = new List<Oilfield>();
            Oilfield oilfield;

            Oilfield[,] fields = Worldmap.Continents[(int)continent.Type].Oilfields;

            int u = fields.GetUpperBound(0);
            int v = fields.GetUpperBound(1);

            for (int x = fields.GetLowerBound(0); x <= u; x++)
            {
                for (int y = fields.GetLowerBound(1); y <= v; y++)
                {
                    oilfield = fields[x, y];

                    if (oilfield.Owner == null || oilfield.Owner == Government)
                    {
                        oilfields.Add(oilfield);
                    }
                }
            }

            oilfields.Sort(new OilfieldRentabilityComparer());
            return oilfields;
        }

        private bool HasOilfieldInMarket(Continent continent)
        {
            foreach (Oilfield o in Oilfields)
            {
                if (o.Continent == continent)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True if every continent where the player owns fields has at least min of them;
        /// continents without fields are ignored.
        /// </summary>
        private bool HasMinimumCoverage(int min)
        {
            List<Oilfield>[] assets = GetContinentalOilfields();

            for (int m = 0; m < 9; m++)
            {
                if (assets[m] != null && assets[m].Count < min)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Revenue from drilled output, limited to demand, divided by drilled running costs.
        /// Example: output 800, demand 600, price 20, costs 6,000 give 600 * 20 / 6,000 = 2.0. With
        /// zero costs the float division gives infinity or NaN instead of throwing.
        /// </summary>
        public float GetCostCovering(Continent continent)
        {
            if (GetOilfieldTheoreticOutput(continent.Type, true) < continent.Economy.CurrentDemand)
            {
                return (float)(GetOilfieldTheoreticOutput(continent.Type, true) * continent.Economy.CurrentPrice) / (float)GetOilfieldCosts(continent.Type, true);
            }
            else
            {
                return (float)(continent.Economy.CurrentDemand * continent.Economy.CurrentPrice) / (float)GetOilfieldCosts(continent.Type, true);
            }
        }

        /// <summary>
        /// Mean covering over member markets; 1 when there are none.
        /// </summary>
        private float GetAverageCostCovering()
        {
            float average = 0f;
            List<Continent> membermarkets = GetMemberMarkets();

            if (membermarkets.Count > 0)
            {
                foreach (Continent c in membermarkets)
                {
                    average += GetCostCovering(c);
                }
                return average / membermarkets.Count;
            }

            return 1f;
        }

        /// <summary>
        /// One important call hires a detective for a short term, more calls for a longer one; the
        /// price is 100,000 per month.
        /// </summary>
        private void EngageDetective()
        {
            if (telephone.GetImportantCalls().Count == 1)
            {
                int rm = Tools.RandomBetween(1, 3);
                EngageDetective(rm, rm * 100000);
            }
            else
            {
                int rm = Tools.RandomBetween(3, 5);
                EngageDetective(rm, rm * 100000);
            }
        }

        /// <summary>
        /// Richest human by cash plus investments; on a tie the earlier player in OI2.Players stays
        /// selected, and null is returned if there are no humans.
        /// </summary>
        private Player GetBestPlayer()
        {
            Player bp = null;

            foreach (Player p in OI2.Players)
            {
                if (!p.IsCPU)
                {
                    if (bp == null)
                    {
                        bp = p;
                    }
                    else
                    {
                        if (p.Cash + p.Investments > bp.Cash + bp.Investments)
                        {
                            bp = p;
                        }
                    }
                }
            }

            return bp;
        }

        private Player GetRandomPlayer()
        {
            List<Player> targets = new List<Player>();

            foreach (Player p in OI2.Players)
            {
                if (!p.IsCPU)
                {
                    targets.Add(p);
                }
            }

            return targets[Tools.RandomBetween(0, targets.Count)];
        }

        /// <summary>
        /// Bankrupts a CPU whose last three logged months all ended at -5,000,000 or lower.
        /// </summary>
        private void CheckCPUBankrupted()
        {
            if (AreLastMonthsRuined(3)) Bankrupt();
        }

        #endregion

        #region Access Properties

        public int ID
        {
            get { return (int)company; }
        }

        public Intelligence Intelligence
        {
            get { return intelligence; }
        }

        public bool IsCPU
        {
            get { return iscpu; }
        }

        public bool IsBankrupt
        {
            get { return isbankrupted; }
            set { isbankrupted = value; }
        }

        public bool IsMonthCanceled
        {
            get { return monthcanceled; }
        }

        public PlayerIndex Index
        {
            get { return index; }
        }

        public Controller Controller
        {
            get { return controller; }
        }

        /// <summary>
        /// Delegates to the controller, which exists only for human players.
        /// </summary>
        public IControllable Focus
        {
            get { return controller.Focus; }
            set { controller.Focus = value; }
        }

        public Company Company
        {
            get { return company; }
        }

        public Office Office
        {
            get { return office; }
        }

        public Briefcase Briefcase
        {
            get { return briefcase; }
        }

        public Telephone Telephone
        {
            get { return telephone; }
        }

        public Drawer Drawer
        {
            get { return drawer; }
        }

        public Computer Computer
        {
            get { return computer; }
        }

        public Court Court
        {
            get { return court; }
        }

        public static Worldmap Worldmap
        {
            get { return worldmap; }
        }

        public static Newspaper Newspaper
        {
            get { return newspaper; }
        }

        public static Drilling Drilling
        {
            get { return drilling; }
        }

        public static Pipeline Pipeline
        {
            get { return pipeline; }
        }

        public static Airplane Airplane
        {
            get { return airplane; }
        }

        public int Cash
        {
            get { return cash; }
            set { cash = value; }
        }

        public int Investments
        {
            get { return investments; }
            set { investments = value; }
        }

        /// <summary>
        /// Effective output of drilled fields as a percentage of world output. Example: 1,500 of
        /// 30,000 gives 5.
        /// </summary>
        public float MarketShare
        {
            get { return (float)GetOilfieldEffectiveOutput(true) / (float)Worldmap.WorldOilOutput * 100f; }
        }

        public List<int> CashHist
        {
            get { return hcash; }
        }

        public List<int> InvHist
        {
            get { return hinv; }
        }

        public List<float> ShareHist
        {
            get { return hshare; }
        }

        /// <summary>
        /// Created lazily on first access; the same instance then marks Government ownership
        /// everywhere.
        /// </summary>
        public static Player Government
        {
            get
            {
                if (government == null)
                {
                    government = new Player(Company.Government);
                }
                return government;
            }
        }

        public List<SabotageJob> SabotageJobs
        {
            get { return sabotagejobs; }
        }

        public int SabotageSucceeded
        {
            get { return sabotagesucceeded; }
            set { sabotagesucceeded = value; }
        }

        public bool HasDetective
        {
            get { return hasdetective; }
        }

        public int DetectiveRuntime
        {
            get { return detectiveruntime; }
        }

        public DeliveryContract DeliveryContract
        {
            get { return dcontract; }
        }

        public ExtinguishContract ExtinguishContract
        {
            get { return econtract; }
        }

        public int DrillingSpecialistPrice
        {
            get { return drillspecprice; }
        }

        public int ExtinguishSpecialistPrice
        {
            get { return extspecprice; }
        }

        public int Day
        {
            get { return day; }
        }

        public int Month
        {
            get { return month; }
        }

        public int Year
        {
            get { return year; }
        }

        public int TankRunningCosts
        {
            get { return GetTankCosts(); }
        }

        public int OilfieldRunningCosts
        {
            get { return GetOilfieldCosts(true) + GetOilfieldCosts(false); }
        }

        /// <summary>
        /// The value BuySomeOilfields scales to set the CPU's minimum cash reserve.
        /// </summary>
        public int TotalRunningCosts
        {
            get { return TankRunningCosts + OilfieldRunningCosts; }
        }

        public Point MonthlyAssets
        {
            get { return monthlyassets; }
            set { monthlyassets = value; }
        }

        /// <summary>
        /// Builds a new list by scanning every continent grid on each access, so callers that loop
        /// should read it once.
        /// </summary>
        public List<Oilfield> Oilfields
        {
            get
            {
                List<Oilfield> assets = new List<Oilfield>();
                Oilfield oilfield;

                foreach (Continent continent in Worldmap.Continents)
                {
                    Oilfield[,] oilfields = continent.Oilfields;

                    int u = oilfields.GetUpperBound(0);
                    int v = oilfields.GetUpperBound(1);

                    for (int x = oilfields.GetLowerBound(0); x <= u; x++)
                    {
                        for (int y = oilfields.GetLowerBound(1); y <= v; y++)
                        {
                            oilfield = oilfields[x, y];

                            if (oilfield.Owner == this)
                            {
                                assets.Add(oilfield);
                            }
                        }
                    }
                }

                return assets;
            }
        }

        /// <summary>
        /// Owned fields that are drilled and neither burning nor damaged; dry-outs pick from these.
        /// </summary>
        public List<Oilfield> ActiveOilfields
        {
            get
            {
                List<Oilfield> assets = new List<Oilfield>();
                Oilfield oilfield;

                foreach (Continent continent in Worldmap.Continents)
                {
                    Oilfield[,] oilfields = continent.Oilfields;

                    int u = oilfields.GetUpperBound(0);
                    int v = oilfields.GetUpperBound(1);

                    for (int x = oilfields.GetLowerBound(0); x <= u; x++)
                    {
                        for (int y = oilfields.GetLowerBound(1); y <= v; y++)
                        {
                            oilfield = oilfields[x, y];

                            if (oilfield.Owner == this && oilfield.Drilled && !oilfield.IsBurning && !oilfield.Damaged)
                            {
                                assets.Add(oilfield);
                            }
                        }
                    }
                }

                return assets;
            }
        }

        /// <summary>
        /// Owned burning fields that can be extinguished and have no extinguisher yet, ordered by
        /// OilfieldDamageComparer.
        /// </summary>
        public List<Oilfield> OpenBurningOilfields
        {
            get
            {
                List<Oilfield> assets = new List<Oilfield>();
                Oilfield oilfield;

                foreach (Continent continent in Worldmap.Continents)
                {
                    Oilfield[,] oilfields = continent.Oilfields;

                    int u = oilfields.GetUpperBound(0);
                    int v = oilfields.GetUpperBound(1);

                    for (int x = oilfields.GetLowerBound(0); x <= u; x++)
                    {
                        for (int y = oilfields.GetLowerBound(1); y <= v; y++)
                        {
                            oilfield = oilfields[x, y];

                            if (oilfield.Owner == this && oilfield.IsBurning && oilfield.Extinguishable && !oilfield.IsExtinguisherActive)
                            {
                                assets.Add(oilfield);
                            }
                        }
                    }
                }

                assets.Sort(new OilfieldDamageComparer());

                return assets;
            }
        }

        /// <summary>
        /// Owned healthy fields that are not yet drilled; CPU_CheckForUndrilledOilfields pays to
        /// drill them.
        /// </summary>
        public List<Oilfield> DrillableOilfields
        {
            get
            {
                List<Oilfield> assets = new List<Oilfield>();
                Oilfield oilfield;

                foreach (Continent continent in Worldmap.Continents)
                {
                    Oilfield[,] oilfields = continent.Oilfields;

                    int u = oilfields.GetUpperBound(0);
                    int v = oilfields.GetUpperBound(1);

                    for (int x = oilfields.GetLowerBound(0); x <= u; x++)
                    {
                        for (int y = oilfields.GetLowerBound(1); y <= v; y++)
                        {
                            oilfield = oilfields[x, y];

                            if (oilfield.Owner == this && !oilfield.IsBurning && !oilfield.Damaged && !oilfield.Drilled)
                            {
                                assets.Add(oilfield);
                            }
                        }
                    }
                }

                return assets;
            }
        }

        #endregion
    }
}
