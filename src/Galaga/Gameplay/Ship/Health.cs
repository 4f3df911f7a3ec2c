namespace Pelsara.Galaga.Gameplay.Ship
{
    /// <summary>
    /// Hit points of a ship or boss part. ChangeHealth starts a life at full health; hits then
    /// take health away until it reaches zero, which raises OnDiedEvent once for that life.
    /// </summary>
    public class Health
    {
        public delegate void VoidDelegate();
        public delegate void HealthChangedDelegate(float previousHealth, float currentHealth);

        /// <summary>
        /// Raised on a hit the owner survives.
        /// </summary>
        public event VoidDelegate OnTookDamageEvent;
        public event VoidDelegate OnDiedEvent;
        public event HealthChangedDelegate HealthChangedEvent;

        private float maxHealth;
        private float currentHealth;

        public float CurrentHealth
        {
            get { return currentHealth; }
        }

        /// <summary>
        /// Current health as a fraction of the health the life started with, from 0 to 1.
        /// </summary>
        public float NormalizedHealth
        {
            get { return maxHealth > 0 ? currentHealth / maxHealth : 0; }
        }

        /// <summary>
        /// True from the lethal hit until the next ChangeHealth, and before the first one.
        /// </summary>
        public bool IsDead
        {
            get { return currentHealth <= 0; }
        }

        /// <summary>
        /// Sets both the current and the full health, starting a new life.
        /// </summary>
        public void ChangeHealth(float health)
        {
            float previousHealth = currentHealth;
            maxHealth = health;
            currentHealth = health;
            DispatchHealthChangedEvent(previousHealth);
        }

        /// <summary>
        /// Hits on a dead owner are ignored, so a second hit in the same frame can neither raise
        /// OnDiedEvent again nor score twice.
        /// </summary>
        public void DepleteHealth(float damage)
        {
            if (IsDead)
            {
                return;
            }

            float previousHealth = currentHealth;
            currentHealth = previousHealth > damage ? previousHealth - damage : 0;
            DispatchHealthChangedEvent(previousHealth);

            if (!IsDead)
            {
                if (OnTookDamageEvent != null)
                    OnTookDamageEvent();
            }
            else if (OnDiedEvent != null)
            {
                OnDiedEvent();
            }
        }

        private void DispatchHealthChangedEvent(float previousHealth)
        {
            if (HealthChangedEvent != null)
                HealthChangedEvent(previousHealth, currentHealth);
        }
    }
}
