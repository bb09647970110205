/*
 * Key and numeric value for one chart entry; Key starts out empty.
 */
namespace QuizApp.Models
{
   
    public class ChartDataItem
    {
        public string Key { get; set; } = string.Empty;

        public double Value { get; set; }
    }
}
