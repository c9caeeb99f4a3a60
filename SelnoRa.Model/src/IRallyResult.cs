namespace SelnoRa.Model
{
    /// <summary>
    /// Abstracts the result of a rally component such as a waypoint.
    /// </summary>
    public interface IRallyResult
    {
        /// <summary>
        /// Score contributed by this rally component, such as a waypoint.
        /// </summary>
        double Score { get; }
    }
}
