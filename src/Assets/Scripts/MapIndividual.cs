/// <summary>
/// Adds nothing to SortableElement and differs from it only in its type.
/// </summary>
public class MapIndividual : SortableElement {

}
