/*
 * Element side of a visitor pattern, where Accept receives an IVisitor.
 */
namespace SolnoLix.Core.Pattern
{
    public interface IElement
    {
        void Accept(IVisitor visitor);
    }
}
