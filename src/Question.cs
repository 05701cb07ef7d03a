/*
 * Holds one question's list of numbers together with its stored answer.
 */
using System.Collections.Generic;

namespace FlashAnzanKyogi
{
    public class Question
    {
        public List<int> Numbers = new List<int>();
        public int Answer;
    }
}
