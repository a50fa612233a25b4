/*
 * Searchable unit test model: searches run against a created context id that is disposed by id,
 * and found items can be added.
 */
namespace Welnotec.Designers.Rules.UnitTesting
{
    public interface IUnitTestModelWithSearch : IUnitTestModel
    {
        IRunnableItem[] SearchItems(string contextId);
        string CreateSearchObjectContext();
        void Add(IRunnableItem item);
        void DisposeSearchObjectcontext(string contextId);
    }
}
