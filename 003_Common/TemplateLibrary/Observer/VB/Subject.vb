Imports System.Collections.Generic

Namespace $RootNamespace$
    ''' <summary>
    ''' Keeps its observers and notifies them of any state change.
    ''' </summary>
    Public Class $SubjectName$
        Private ReadOnly _observers As New List(Of IObserver)()

        Public Sub Attach(ByVal observer As IObserver)
            _observers.Add(observer)
        End Sub

        Public Sub Detach(ByVal observer As IObserver)
            _observers.Remove(observer)
        End Sub

        Public Sub Notify()
            For Each observer As IObserver In _observers
                observer.Update(Me)
            Next
        End Sub
    End Class
End Namespace
