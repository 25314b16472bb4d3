Namespace $RootNamespace$
    ''' <summary>
    ''' Receives the notifications of a $SubjectName$.
    ''' </summary>
    Public Interface IObserver
        Sub Update(ByVal subject As $SubjectName$)
    End Interface
End Namespace
