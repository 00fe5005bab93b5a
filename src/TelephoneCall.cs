/*
 * Holds one telephone message: each constructor records the call type, the continent and whatever
 * context its overload takes, then builds the message text once from them. Fields an overload does
 * not take keep their defaults. ShowDay and ShowMonth are only stored here for callers to read.
 */
namespace OI2 {
    public class TelephoneCall {
        CallType type;
        ContinentType continent;
        Company? company;
        Contract contract;
        SabotageJob job;

        /// <summary>
        /// Duration in months and damage fraction for the detonator calls; only the last
        /// constructor sets them.
        /// </summary>
        int bduration;
        float bdamage;

        string message;

        int showday, showmonth;

        public TelephoneCall(CallType type, ContinentType continent) {
            this.type = type;
            this.continent = continent;
            BuildMessage();
        }
        public TelephoneCall(CallType type, ContinentType continent, Company? company) {
            this.type = type;
            this.continent = continent;
            this.company = company;
            BuildMessage();
        }
        public TelephoneCall(CallType type, ContinentType continent, Contract contract) {
            this.type = type;
            this.continent = continent;
            this.contract = contract;
            BuildMessage();
        }
        public TelephoneCall(CallType type, ContinentType continent, Company? company, SabotageJob job) {
            this.type = type;
            this.continent = continent;
            this.company = company;
            this.job = job;
            BuildMessage();
        }
        /// <summary>
        /// Only this overload feeds TedFail and TedSuccess, which print bduration and
        /// PercentualDelivery.
        /// </summary>
        public TelephoneCall(CallType type, ContinentType continent, int duration, float damage) {
            this.type = type;
            this.continent = continent;
            this.bduration = duration;
            this.bdamage = damage;
            BuildMessage();
        }

        /// <summary>
        /// The type picks the text: Penalty reads contract.Penalty, Court and Receiving read
        /// company.Value, and the detonator types read bduration and bdamage, so each type needs
        /// the constructor that supplies them. company.Value throws InvalidOperationException when
        /// company has no value.
        /// </summary>
        void BuildMessage() {
            switch (type) {
                case CallType.Burning: message = "++ OILFIELD BURNING IN " + Strings.Continent2String(continent) + " ++ IMMEDIATE ACTION REQUIRED ++"; break;
                case CallType.Catastrophe: message = "++ CATASTROPHE TO YOUR TANKS IN " + Strings.Continent2String(continent) + " ++ GREAT PART DESTRUCTED ++"; break;
                case CallType.Contract: message = "++ SUPPLY CONTRACT OFFER FOR " + Strings.Continent2String(continent) + " ++ "; break;
                case CallType.Penalty: message = "++ NOT ENOUGH OIL TO SATISFY CONTRACT IN " + Strings.Continent2String(continent) + " ++ PENALTY " + Strings.Cash2StringF(contract.Penalty) + " ++"; break;
                case CallType.Court: message = "++ SABOTAGE ATTEMPT IN " + Strings.Continent2String(continent) + " AGAINST " + Strings.Company2String(company.Value) + " DETECTED ++ ACTION WILL BE TAKEN ++"; break;
                case CallType.Receiving: message = "++ YOU RECEIVE A WELL FROM " + Strings.Company2String(company.Value) + " AS A COMPENSATION FOR TROUBLES WITH TERRORISTS ++ "; break;
                case CallType.TedFail: message = "++ JOE DETONATOR FAILED IN " + Strings.Continent2String(continent) + " ++ OILFIELD IS SERIOUSLY DAMAGED FOR APPROX. " + bduration + " MONTH(S) AND IS CURRENTLY DELIVERING " + PercentualDelivery() + "% OF ITS CAPACITY ++"; break;
                case CallType.TedSuccess:
                    // Damage below 0.5 gives the plain success text; otherwise the "waited too
                    // long" text, where PercentualDelivery reports 0%.
                    if (this.bdamage < 0.5f) message = "++ JOE DETONATOR SUCCEEDED IN " + Strings.Continent2String(continent) + " ++ OUTPUT RATE OF OILFIELD IS FOR APPROX. " + bduration + " MONTH(S) RESTRICTED AND IS CURRENTLY DELIVERING " + PercentualDelivery() + "% OF ITS CAPACITY ++";
                    else message = "++ JOE DETONATOR SUCCEEDED IN " + Strings.Continent2String(continent) + " BUT YOU WAITED TOO LONG ++ OUTPUT RATE OF OILFIELD IS FOR APPROX. " + bduration + " MONTH(S) RESTRICTED AND IS CURRENTLY DELIVERING " + PercentualDelivery() + "% OF ITS CAPACITY ++";
                    break;
                case CallType.DryOut: message = "++ ONE OF YOUR WELLS IN " + Strings.Continent2String(continent) + " DRIED OUT ++"; break;
                case CallType.PriceAttack: message = "++ OIL PRICES IN " + Strings.Continent2String(continent) + " ARE UNEXPECTEDLY COLLAPSED ++"; break;
                case CallType.DemandAttack: message = "++ OIL DEMAND IN " + Strings.Continent2String(continent) + " HAS UNEXPECTEDLY COLLAPSED ++"; break;
                default: message = "++ NO MESSAGE AVAILABLE ++"; break;
            }
        }

        /// <summary>
        /// Below 0.5 damage returns the undamaged share as a whole percentage, truncated by the int
        /// cast: 0.25 gives 0.75 and 75. Damage of 0.5 or more gives 0.
        /// </summary>
        public int PercentualDelivery() {
            if (bdamage < 0.5f) {
                float producing = 1 - bdamage;
                return (int)(producing * 100);
            } else return 0;
        }

        #region Extended Properties

        /// <summary>
        /// The setters here do not call BuildMessage, so Message keeps the text built in the
        /// constructor.
        /// </summary>
        public CallType Type {
            get { return type; }
            set { type = value; }
        }

        public ContinentType Continent {
            get { return continent; }
            set { continent = value; }
        }

        public Company? Company {
            get { return company; }
            set { company = value; }
        }

        public Contract Contract {
            get { return contract; }
        }

        public SabotageJob SabotageJob {
            get { return job; }
        }

        public string Message {
            get { return message; }
        }

        public int ShowDay {
            get { return showday; }
            set { showday = value; }
        }

        public int ShowMonth {
            get { return showmonth; }
            set { showmonth = value; }
        }

        #endregion
    }
}
