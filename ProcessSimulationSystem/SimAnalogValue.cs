/*
 * Holds one double behind a lock so the simulation thread and callers can exchange analog values,
 * raising PropertyChanged with "Value" after each set.
 */
using System.ComponentModel;

namespace ProcessSimulationSystem {
    public class SimAnalogValue:INotifyPropertyChanged {
        private object valuelock = new object();
        private double value;
        public void SetValue(double value) {
            lock (valuelock) {
                this.value = value;
                // As with the integer holder, handlers run inside the lock on the setting thread
                // and delay concurrent reads and writes.
                NotifyPropertyChanged("Value");
            }
        }
        public double GetValue() {
            lock (valuelock) {
                return value;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName) {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
