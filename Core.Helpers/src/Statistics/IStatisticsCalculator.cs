/*
 * Declares a statistics calculation as one parameterless async method with an untyped result, plus
 * a FormNone constant whose value is zero.
 */
using System.Threading.Tasks;

namespace Core.Helpers.Statistics
{
    public interface IStatisticsCalculator
    {
        Task<object> PerformCalculation();
    }

    public static class StatisticsCalculatorStatic
    {
        public const int FormNone = 0;
    }
}
