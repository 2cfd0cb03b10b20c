// The Revit stand-in: the element kinds the project uses, on an in-memory model.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public enum CategoryType { Invalid, Model, Annotation, Internal, AnalyticalModel }

    public class Category
    {
        public Category(string name, CategoryType categoryType = CategoryType.Model)
        {
            Name = name;
            CategoryType = categoryType;
        }

        public string Name { get; }
        public CategoryType CategoryType { get; }
    }

    public class CategorySet : System.Collections.IEnumerable
    {
        private readonly List<Category> _categories = new List<Category>();

        public bool Insert(Category category)
        {
            if (category == null || Contains(category)) return false;
            _categories.Add(category);
            return true;
        }

        public bool Contains(Category category) => category != null && _categories.Any(c => c.Name == category.Name);
        public System.Collections.IEnumerator GetEnumerator() => _categories.GetEnumerator();
    }

    public class ElementSet : System.Collections.IEnumerable
    {
        private readonly List<Element> _elements = new List<Element>();
        public System.Collections.IEnumerator GetEnumerator() => _elements.GetEnumerator();
    }

    public enum BuiltInParameter { INVALID = -1 }

    public class Element
    {
        private readonly List<Parameter> _ownParameters = new List<Parameter>();
        private readonly Dictionary<string, Parameter> _boundParameters = new Dictionary<string, Parameter>();
        private readonly Dictionary<Guid, Entity> _entities = new Dictionary<Guid, Entity>();

        /// <summary>Adds the element to the document, which gives it its id.</summary>
        public Element(Document document, string name, Category category = null)
        {
            Name = name;
            Category = category;
            Document = document;
            Id = document.Add(this);
        }

        public ElementId Id { get; }
        public virtual string Name { get; set; }
        public Category Category { get; set; }
        public Document Document { get; }
        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        public List<ElementId> MaterialIds { get; } = new List<ElementId>();

        public ElementId GetTypeId() => TypeId;

        internal List<Parameter> OwnParameters => _ownParameters;

        /// <summary>The element's own parameters, then the shared parameters bound to its category.</summary>
        public IList<Parameter> Parameters
        {
            get
            {
                var all = new List<Parameter>(_ownParameters);
                foreach (var pair in Document.ParameterBindings.Bound)
                {
                    var binding = pair.Value as ElementBinding;
                    bool kindMatches = this is ElementType ? binding is TypeBinding : binding is InstanceBinding;
                    if (!kindMatches || !binding.Categories.Contains(Category)) continue;
                    if (!_boundParameters.TryGetValue(pair.Key.Name, out var parameter) || parameter.Definition != pair.Key)
                    {
                        parameter = new Parameter(this, pair.Key);
                        _boundParameters[pair.Key.Name] = parameter;
                    }
                    all.Add(parameter);
                }
                return all;
            }
        }

        /// <summary>Adds one of the element's own (built-in or family) parameters.</summary>
        public Parameter AddParameter(Definition definition, object value = null)
        {
            var parameter = new Parameter(this, definition);
            parameter.Store(value);
            _ownParameters.Add(parameter);
            return parameter;
        }

        public IList<Parameter> GetParameters(string name) => Parameters.Where(p => p.Definition.Name == name).ToList();
        public Parameter LookupParameter(string name) => GetParameters(name).FirstOrDefault();
        public Parameter get_Parameter(BuiltInParameter parameterId) => null;

        /// <summary>The file an external-file element (a link) refers to; null for other elements.</summary>
        public virtual ExternalFileReference GetExternalFileReference() => null;

        public ICollection<ElementId> GetMaterialIds(bool returnPaintMaterials) => MaterialIds.ToList();
        public double GetMaterialVolume(ElementId materialId) => 0;
        public double GetMaterialArea(ElementId materialId, bool usePaintMaterial) => 0;

        public Entity GetEntity(Schema schema) => _entities.TryGetValue(schema.GUID, out var entity) ? entity : new Entity();

        public void SetEntity(Entity entity)
        {
            Document.CheckModifiable();
            _entities[entity.Schema.GUID] = entity;
        }

        public bool DeleteEntity(Schema schema)
        {
            Document.CheckModifiable();
            return _entities.Remove(schema.GUID);
        }
    }

    public class ElementType : Element
    {
        public ElementType(Document document, string familyName, string name, Category category = null) : base(document, name, category)
        {
            FamilyName = familyName;
        }

        public string FamilyName { get; }
    }

    public class Family : Element
    {
        private readonly List<ElementId> _symbolIds = new List<ElementId>();

        public Family(Document document, string name, byte[] content = null) : base(document, name)
        {
            Content = content ?? new byte[0];
        }

        /// <summary>The bytes of the family file it was loaded from.</summary>
        public byte[] Content { get; set; }

        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(_symbolIds);

        internal void AddSymbol(FamilySymbol symbol) => _symbolIds.Add(symbol.Id);
    }

    public class FamilySymbol : ElementType
    {
        public FamilySymbol(Document document, Family family, string name, Category category = null) : base(document, family.Name, name, category)
        {
            Family = family;
            family.AddSymbol(this);
        }

        public Family Family { get; }
    }

    public class FamilyInstance : Element
    {
        public FamilyInstance(Document document, FamilySymbol symbol) : base(document, symbol.Name, symbol.Category)
        {
            Symbol = symbol;
            TypeId = symbol.Id;
        }

        public FamilySymbol Symbol { get; }
    }

    /// <summary>A system-family instance, such as a wall.</summary>
    public class HostObject : Element
    {
        public HostObject(Document document, HostObjAttributes type) : base(document, type.Name, type.Category)
        {
            TypeId = type.Id;
        }
    }

    public class HostObjAttributes : ElementType
    {
        public HostObjAttributes(Document document, string familyName, string name, Category category) : base(document, familyName, name, category)
        {
        }

        public CompoundStructure CompoundStructure { get; set; }

        public CompoundStructure GetCompoundStructure() => CompoundStructure;
    }

    public class CompoundStructure
    {
        private readonly List<CompoundStructureLayer> _layers;

        public CompoundStructure(IEnumerable<CompoundStructureLayer> layers) { _layers = layers.ToList(); }

        public IList<CompoundStructureLayer> GetLayers() => _layers.ToList();
    }

    public class CompoundStructureLayer
    {
        public CompoundStructureLayer(ElementId materialId) { MaterialId = materialId; }

        public ElementId MaterialId { get; set; }
    }

    public class Material : Element
    {
        public Material(Document document, string name) : base(document, name, document.MaterialsCategory)
        {
        }
    }

    public class ProjectInfo : Element
    {
        public ProjectInfo(Document document) : base(document, "Project Information", new Category("Project Information"))
        {
        }
    }

    public class RevitLinkType : ElementType
    {
        private readonly string _path;

        public RevitLinkType(Document document, string linkedPath) : base(document, "Linked Revit Model", System.IO.Path.GetFileName(linkedPath))
        {
            _path = linkedPath;
        }

        public override ExternalFileReference GetExternalFileReference() => new ExternalFileReference(new ModelPath(_path));
    }

    public class ExternalFileReference
    {
        private readonly ModelPath _path;

        public ExternalFileReference(ModelPath path) { _path = path; }

        public ModelPath GetAbsolutePath() => _path;
    }

    public class ModelPath
    {
        public ModelPath(string path) { Path = path; }

        public string Path { get; }
    }

    public static class ModelPathUtils
    {
        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path.Path;
    }
}
