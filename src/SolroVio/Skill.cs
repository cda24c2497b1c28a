/*
 * Pairs an action that starts a skill with one that ends it; both are fixed at construction.
 */
using System;
namespace SolroVio
{
    public class Skill
    {
        public Skill(Action launch, Action release)
        {
            this.Launch = launch;
            this.Release = release;
        }

        public Action Launch { get; private set; }
        public Action Release { get; private set; }

    }
}
