/*
 * Named, observable list of dictionary items; the constructor fills it from the given list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QuizApp.Models
{
   
    public class DictionaryGroup : ObservableCollection<DictionaryItem>
	{
		public string Name { get; }

        public DictionaryGroup(string name, List<DictionaryItem> dictionaryItems) : base(dictionaryItems)
        {
            this.Name = name;
        }
	}
}
