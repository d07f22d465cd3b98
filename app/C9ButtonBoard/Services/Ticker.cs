/*
 * Holds one ticker message with fixed text, index and one-shot flag, plus two mutable phase flags
 * that start as not fully out and in the first phase.
 */
using System;

namespace C9ButtonBoard.Services
{
    public class Ticker
    {
        public Ticker(string text, int index, bool oneShot) 
        { 
            Text = text; 
            Index = index; 
            IsOneShot = oneShot; 
            IsFullyOut = false;
            IsFirstPhase = true;
        }

        public string Text
        {
            get;
        }
        public int Index
        {
            get;
        }
        public bool IsFullyOut
        {
            get;
            set;
        }
        public bool IsFirstPhase
        {
            get;
            set;
        }
        public bool IsOneShot
        {
            get;
        }
    }
}
