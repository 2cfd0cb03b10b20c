// The Revit stand-in: element collection and the filters the project uses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> _elements;

        /// <summary>
        /// This stub returns every element of the document when no filter is applied. Revit throws
        /// InvalidOperationException when a collector with no filter is iterated.
        /// </summary>
        public FilteredElementCollector(Document document) { _elements = document.Elements; }

        /// <summary>Keeps elements of the class or of a class derived from it.</summary>
        public FilteredElementCollector OfClass(Type type)
        {
            _elements = _elements.Where(type.IsInstanceOfType);
            return this;
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            _elements = _elements.Where(e => !(e is ElementType));
            return this;
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            _elements = _elements.Where(filter.PassesFilter);
            return this;
        }

        public IList<Element> ToElements() => _elements.ToList();

        public IEnumerator<Element> GetEnumerator() => _elements.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
    }

    public class FamilyInstanceFilter : ElementFilter
    {
        private readonly ElementId _familySymbolId;

        public FamilyInstanceFilter(Document document, ElementId familySymbolId) { _familySymbolId = familySymbolId; }

        public override bool PassesFilter(Element element) => element is FamilyInstance instance && instance.Symbol.Id == _familySymbolId;
    }

    public abstract class FilterRule
    {
        internal abstract bool Passes(Element element);
    }

    /// <summary>Passes elements that can hold the named shared parameter, with or without a value.</summary>
    public class SharedParameterApplicableRule : FilterRule
    {
        public SharedParameterApplicableRule(string parameterName) { ParameterName = parameterName; }

        public string ParameterName { get; }

        internal override bool Passes(Element element) => element.GetParameters(ParameterName).Any(p => p.Definition is ExternalDefinition);
    }

    public static class ParameterFilterRuleFactory
    {
        public static FilterRule CreateSharedParameterApplicableRule(string parameterName) => new SharedParameterApplicableRule(parameterName);
    }

    public class ElementParameterFilter : ElementFilter
    {
        private readonly FilterRule _rule;

        public ElementParameterFilter(FilterRule rule) { _rule = rule; }

        public override bool PassesFilter(Element element) => _rule.Passes(element);
    }
}
