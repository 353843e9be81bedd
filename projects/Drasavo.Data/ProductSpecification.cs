/// <summary>
/// Lists the product specifications the data layer handles; electronic navigational chart is code
/// 1.
/// </summary>
public enum ProductSpecification {
    ElectronicNavigationalChart = 1,
}
