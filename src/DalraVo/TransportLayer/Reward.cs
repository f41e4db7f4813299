/*
 * Holds a labelled amount, valid only when the label is non-empty and the amount positive.
 */
namespace DalraVo.TransportLayer
{
    public struct Reward
    {
        public string Label;
        public int Amount;

        public override string ToString()
        {
            return string.Format("\"{0} {1}\"", Amount, Label);
        }

        public bool IsValid()
        {
            return !string.IsNullOrEmpty(Label) && Amount > 0;
        }
    }
}
