/*
 * Checks the Dictionary tab by matching printed text. Entries are grouped under level headers, and
 * each entry is a numbered line of two spaces, digits and a parenthesis, so counting those lines
 * counts entries: 12 in the data set.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace QuizApp.Tests
{
    public class DictionaryTests
    {
        [Fact]
        public void EntriesAreListedByLevelSearchedAndPickedForTheirHelpAddress()
        {
            using var phone = new Phone();

            var all = phone.Do("tab 3");
            Assert.Contains("==== Dictionary ====", all);
            Assert.Contains("  -- Level 1: first verbs\n  0) be\n     been\n  1) do\n     done\n  2) go\n     gone\n     She has <b>gone</b> home already.\n", all);
            Assert.Equal(12, Regex.Matches(all, @"\n  \d+\) ").Count);
            Assert.Contains("[ad banner]", all);

            // Typing wr in control 2 leaves only write. Picking its index in control 3 opens the
            // Wiktionary page of its second form, written.
            var found = phone.Do("type 2 wr");
            Assert.Contains("  -- Level 2: everyday verbs\n  0) write\n     written\n", found);
            Assert.Single(Regex.Matches(found, @"\n  \d+\) "));
            Assert.Contains("[browser] opens https://en.wiktionary.org/wiki/written", phone.Do("pick 3 0"));
            // Clearing the search brings all 12 entries back.
            Assert.Equal(12, Regex.Matches(phone.Do("type 2"), @"\n  \d+\) ").Count);
            // A pick that is not an index opens no page.
            Assert.DoesNotContain("[browser]", phone.Do("pick 3 be"));
        }

        [Fact]
        public void ASearchThatMatchesNothingLeavesEveryLevelEmpty()
        {
            using var phone = new Phone();
            phone.Do("tab 3");

            var none = phone.Do("type 2 zzz");
            // Level headers are printed even when none of their entries match.
            Assert.Contains("  -- Level 1: first verbs\n  -- Level 2: everyday verbs\n  -- Level 3: harder verbs\n", none);
            Assert.DoesNotMatch(@"\n  \d+\) ", none);
        }
    }
}
