#pragma once
#include <algorithm>
#include <vector>
#include "IObserver.h"

namespace $RootNamespace$
{
    // Keeps its observers and notifies them of any state change.
    class $SubjectName$
    {
    public:
        void Attach(IObserver* observer) { _observers.push_back(observer); }

        void Detach(IObserver* observer)
        {
            _observers.erase(std::remove(_observers.begin(), _observers.end(), observer), _observers.end());
        }

        void Notify()
        {
            for (size_t i = 0; i < _observers.size(); ++i)
                _observers[i]->Update(*this);
        }

    private:
        std::vector<IObserver*> _observers;
    };
}
