/*
 * Visitor side of the pattern, where Visit takes any IElement.
 */
namespace SolnoLix.Core.Pattern
{
    public interface IVisitor
    {
        void Visit(IElement element);
    }
}
