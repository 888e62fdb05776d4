/*
 * Wraps two kinds of approval records, ApprovalData and OndutyApprovalItems, in
 * SelectableItemWrapper objects so a list can tick them, and gathers the ticked records when
 * asked. Each list-taking constructor fills only its own wrapper collection, and the other
 * collection stays null. A page built with one constructor should therefore bind to and run only
 * the matching command set. GetSelectedItemsCommand and GetSelectedODItemsCommand copy the ticked
 * items into selectedApprovalItem or selectedodApprovalItem and raise change notifications so
 * bound views refresh. SelectAll ticks every wrapper, but only in the ApprovalData collection.
 */
using System.Collections.Generic;
using System.Linq;

using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Net.Http;
using System.Net.NetworkInformation;
using Xamarin.Forms;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace ZaldaTia.ViewModel
{
    public class ApprovalMainModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for allapprovalData; it stays null until a list constructor or the setter
        /// assigns it.
        /// </summary>
        private ObservableCollection<SelectableItemWrapper<ApprovalData>> _apprvalitems;

        public List<ApprovalData> listlveApprData
        {
            get; set;
        }

        private DataService objCom = new DataService();
        public ApprovalMainModel()
        {

        }
        /// <summary>
        /// Keeps the list in listlveApprData and wraps each record, in order, into a new observable
        /// collection; a null list makes Select throw ArgumentNullException.
        /// </summary>
        public ApprovalMainModel(List<ApprovalData> list)
        {
            listlveApprData = list;
            allapprovalData = new ObservableCollection<SelectableItemWrapper<ApprovalData>>(listlveApprData.Select(pk => new SelectableItemWrapper<ApprovalData> { Item = pk }));
        }
        public ObservableCollection<SelectableItemWrapper<ApprovalData>> allapprovalData
        {
            get
            {
                return _apprvalitems;
            }
            set
            {
                _apprvalitems = value;
                OnPropertyChanged("allapprovalData");
            }
        }


        private ObservableCollection<ApprovalData> _selectedleaveItems;
        /// <summary>
        /// Never returns null: before the command first runs it returns a fresh empty collection
        /// that is not stored, so anything added to it is lost on the next read.
        /// </summary>
        public ObservableCollection<ApprovalData> selectedApprovalItem
        {
            get { return _selectedleaveItems ?? new ObservableCollection<ApprovalData>(); }
            private set
            {
                _selectedleaveItems = value;
                OnPropertyChanged("selectedApprovalItem");
            }
        }
        ICommand _getSelectedItemsCommand;
        public ICommand GetSelectedItemsCommand
        {
            get
            {
                // Built on first access and cached, so every binding gets the same command
                // instance.
                return _getSelectedItemsCommand
                       ?? (_getSelectedItemsCommand = new Command(() => { selectedApprovalItem = GetSelectedLeaveItems(); }));
            }
        }
        ICommand _getSelectedAllItemsCommand;
        public ICommand GetSelectedAllItemsCommand
        {
            get
            {
                return _getSelectedAllItemsCommand
                       ?? (_getSelectedAllItemsCommand = new Command(() => { SelectAll(); }));
            }
        }
        /// <summary>
        /// Builds a new snapshot on each call: for wrappers [A ticked, B not, C ticked] it returns
        /// [A, C] in list order, and later ticks do not change an earlier snapshot.
        /// </summary>
        public ObservableCollection<ApprovalData> GetSelectedLeaveItems()
        {
            return new ObservableCollection<ApprovalData>(allapprovalData.Where(p => p.IsSelected).Select(p => p.Item).ToList());
        }
        /// <summary>
        /// Only sets the flags; selectedApprovalItem changes only when GetSelectedItemsCommand runs
        /// afterwards.
        /// </summary>
        public void SelectAll()
        {
            foreach (var p in allapprovalData)
            {
                p.IsSelected = true;
            }
        }



        private ObservableCollection<SelectableItemWrapper<OndutyApprovalItems>> _apprvalodItems;

        public List<OndutyApprovalItems> listodApprData
        {
            get; set;
        }
        /// <summary>
        /// On-duty counterpart of the list constructor; it leaves allapprovalData null.
        /// </summary>
        public ApprovalMainModel(List<OndutyApprovalItems> list)
        {
            listodApprData = list;
            allapprovalodData = new ObservableCollection<SelectableItemWrapper<OndutyApprovalItems>>(listodApprData.Select(od => new SelectableItemWrapper<OndutyApprovalItems> { Item = od }));
        }
        public ObservableCollection<SelectableItemWrapper<OndutyApprovalItems>> allapprovalodData
        {
            get
            {
                return _apprvalodItems;
            }
            set
            {
                _apprvalodItems = value;
                OnPropertyChanged("allapprovalodData");
            }
        }

        private ObservableCollection<OndutyApprovalItems> _selectedodItems;
        public ObservableCollection<OndutyApprovalItems> selectedodApprovalItem
        {
            // Same rule as selectedApprovalItem: an unset field yields an unstored empty
            // collection rather than null.
            get { return _selectedodItems ?? new ObservableCollection<OndutyApprovalItems>(); }
            private set
            {
                _selectedodItems = value;
                OnPropertyChanged("selectedodApprovalItem");
            }
        }
        ICommand _getSelectedOdItemsCommand;
        public ICommand GetSelectedODItemsCommand
        {
            get
            {
                return _getSelectedOdItemsCommand
                       ?? (_getSelectedOdItemsCommand = new Command(() => { selectedodApprovalItem = GetSelectedODItems(); }));
            }

        }
        /// <summary>
        /// Same snapshot rule as GetSelectedLeaveItems: ticked wrappers only, in list order, copied
        /// into a new collection.
        /// </summary>
        public ObservableCollection<OndutyApprovalItems> GetSelectedODItems()
        {
            return new ObservableCollection<OndutyApprovalItems>(allapprovalodData.Where(p => p.IsSelected).Select(p => p.Item).ToList());
        }
    }
}
