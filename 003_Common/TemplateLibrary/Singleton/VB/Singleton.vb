Namespace $RootNamespace$
    ''' <summary>
    ''' Ensures a class has only one instance and provides a global point of access to it.
    ''' </summary>
    Public NotInheritable Class $ClassName$
        Private Shared ReadOnly _instance As New $ClassName$()

        Private Sub New()
        End Sub

        Public Shared ReadOnly Property Instance() As $ClassName$
            Get
                Return _instance
            End Get
        End Property
    End Class
End Namespace
