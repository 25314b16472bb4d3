#pragma once

namespace $RootNamespace$
{
    class $SubjectName$;

    // Receives the notifications of a $SubjectName$.
    class IObserver
    {
    public:
        virtual ~IObserver() {}
        virtual void Update($SubjectName$& subject) = 0;
    };
}
