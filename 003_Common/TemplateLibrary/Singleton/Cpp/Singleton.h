#pragma once

namespace $RootNamespace$
{
    // Ensures a class has only one instance and provides a global point of access to it.
    class $ClassName$
    {
    public:
        static $ClassName$& Instance()
        {
            static $ClassName$ instance;
            return instance;
        }

    private:
        $ClassName$() {}
        $ClassName$(const $ClassName$&);
        $ClassName$& operator=(const $ClassName$&);
    };
}
